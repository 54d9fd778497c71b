/*
 * Four log severities with implicit values in rising order, from Debug at 0 to Error at 3.
 */
using System.Diagnostics;

namespace GARBEMEX.Service.Logger {
    public enum LogLevel {
        Debug, 
        Info,  
        Warn,  
        Error, 
    }
}
