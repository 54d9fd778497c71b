using System.Runtime.InteropServices;

namespace GARBEMEX.Service.Telnet;

#region モジュールインポート

// テルネットモジュールからのインポート
static public class TelnetLib
{
    // TelnetGW.cppで実装されている関数
    // コールバック関数を登録する（送信時に必ず呼ぶこと）
    [DllImport("libtelnet", EntryPoint = "RegisterCallback")]
    public static extern unsafe void RegisterCallback(delegate* unmanaged<nint, byte*, ulong, void> rcb, delegate* unmanaged<nint, byte*, ulong, void> wcb);
    // Telnetのインスタンスを作成（Windows）
    [DllImport("libtelnet", EntryPoint = "WinInitTelnetHandle")]
    public static extern nint WinInitTelnetHandle();
    // Telnetのインスタンスを作成（Linux）
    [DllImport("libtelnet", EntryPoint = "LinuxInitTelnetHandle")]
    public static extern nint LinuxInitTelnetHandle();

    //  ここから libtelnet の関数
    [DllImport("libtelnet", EntryPoint = "telnet_send")]
    static extern void native_telnet_send(nint telnet, byte[] buffer, long size);
    [DllImport("libtelnet", EntryPoint = "telnet_recv")]
    static extern void native_telnet_recv(nint telnet, byte[] buffer, long size);
    // A write error in the callback is thrown here, after the native call has returned.
    public static void telnet_send(nint telnet, byte[] buffer, long size)
    {
        native_telnet_send(telnet, buffer, size);
        Telnet.ThrowWriteError();
    }
    public static void telnet_recv(nint telnet, byte[] buffer, long size)
    {
        // telnet_recv can call the Write callback, for example for negotiation replies, so its
        // write errors are rethrown here too.
        native_telnet_recv(telnet, buffer, size);
        Telnet.ThrowWriteError();
    }
    [DllImport("libtelnet", EntryPoint = "telnet_free")]
    public static extern void telnet_free(nint telnet);

    // コールバック関数
    unsafe static TelnetLib()
    {
        // The static constructor runs before TelnetLib is first used, so both callbacks are
        // registered before any handle is created or data is sent.
        RegisterCallback(&Telnet.Read, &Telnet.Write);
    }

    #region 構造体

    // リングバッファからの出力
    [StructLayout(LayoutKind.Explicit)]
    public struct telnet_event_t
    {
        /// <summary>
        /// Explicit offsets match the native layout. data and telopt overlap at offset 8 as members
        /// of one union.
        /// </summary>
        [FieldOffset(0)]
        public int Type;
        [FieldOffset(8)]
        public unsafe byte* data;
        [FieldOffset(8)]
        public byte telopt;
        [FieldOffset(16)]
        public Int32 size;
        [FieldOffset(39)]
        public byte end;
    };
    //  イベントタイプ
    public enum telnet_event_type_t
    {
        TELNET_EV_DATA = 0,          ///< Raw text data has been received.        
        TELNET_EV_SEND,              ///< Data needs to be sent to the peer.       
        TELNET_EV_IAC,               ///< IAC command received.                    
        TELNET_EV_WILL,              ///< WILL command received.                   
        TELNET_EV_WONT,              ///< WONT command received.                   
        TELNET_EV_DO,                ///< DO command received.                     
        TELNET_EV_DONT,              ///< DONT command received.                   
        TELNET_EV_SUBNEGOTIATION,    ///< Sub-negotiation data received.           
        TELNET_EV_COMPRESS,          ///< Compression has been enabled.            
        TELNET_EV_ZMP,               ///< ZMP command has been received.           
        TELNET_EV_TTYPE,             ///< TTYPE command has been received.         
        TELNET_EV_ENVIRON,           ///< ENVIRON command has been received.       
        TELNET_EV_MSSP,              ///< MSSP command has been received.          
        TELNET_EV_WARNING,           ///< Recoverable error has occurred.          
        TELNET_EV_ERROR,             ///< Non-recoverable error has occurred.      
    };
    // $FFコマンドセットのワード単位のセットになる構造体
    public struct telnet_telopt_t
    {
        public short telopt;//   /* telopt code for command, -1 for end */
        public byte us;//  /* set for local commands */
        public byte him;// /* set for remote commands */
    };
    #endregion
}
#endregion
