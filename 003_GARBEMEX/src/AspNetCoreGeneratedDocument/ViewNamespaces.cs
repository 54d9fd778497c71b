// Namespaces that the compiled _ScriptParametersData view imports; no type of theirs is used.
namespace GARBEMEX.Models.Tools { }
namespace GARBEMEX.Services.ClientConnection { }
