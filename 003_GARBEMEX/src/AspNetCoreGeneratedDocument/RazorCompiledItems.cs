using Microsoft.AspNetCore.Razor.Hosting;

// Registers the precompiled views with their view paths, so that MVC finds them.
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Views_ShutDown_ShutdownOptions), "mvc.1.0.view", "/Views/ShutDown/ShutdownOptions.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Views_SmartTask__ScriptParametersData), "mvc.1.0.view", "/Views/SmartTask/_ScriptParametersData.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Views_Logger__LogSetting), "mvc.1.0.view", "/Views/Logger/_LogSetting.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Views_SMTP__NewReceiver), "mvc.1.0.view", "/Views/SMTP/_NewReceiver.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Views_Logger__SubUPSDataView), "mvc.1.0.view", "/Views/Logger/_SubUPSDataView.cshtml")]
