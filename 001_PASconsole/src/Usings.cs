// LocalizationDefine is read unqualified in several files that have no using line for it.
global using static PAS_console.Localization;

// Namespaces named only in using lines; no type from them is used.
namespace StatusXDotNet.Interface { }
namespace StatusXDotNet.Model { }
namespace PAS_console.Language { }
