/*
 * Declares P/Invoke bindings for the native "ssh" library (libssh), which the runtime resolves by
 * its platform name, such as libssh.so or ssh.dll. A caller runs ssh_init, creates a session with
 * ssh_new, sets options, connects and authenticates. It then opens a channel on that session to
 * read and write, and frees channels and the session before ssh_finalize. Sessions, channels and
 * keys all cross as opaque IntPtr handles, and strings cross as byte arrays.
 */
using System;
using System.Runtime.InteropServices;

namespace GARBEMEX.Service.SSH
{
    /// <summary>
    /// Holds no state; every member is a constant, an enum mirroring a native enum, or an extern
    /// entry point.
    /// </summary>
    public static class SSHLib
    {
        /// <summary>
        /// Compared against the int results of calls such as ssh_connect or
        /// ssh_channel_open_session to detect success.
        /// </summary>
        public static readonly int SSH_OK = 0;
        /// <summary>
        /// The implicit values run from SSH_AUTH_SUCCESS = 0 to SSH_AUTH_AGAIN = 4, with
        /// SSH_AUTH_ERROR fixed at -1, and they must match the native numbering.
        /// </summary>
        public enum ssh_auth_e : int
        {
            SSH_AUTH_SUCCESS,
            SSH_AUTH_DENIED,
            SSH_AUTH_PARTIAL,
            SSH_AUTH_INFO,
            SSH_AUTH_AGAIN,
            SSH_AUTH_ERROR = -1
        };

        /// <summary>
        /// Each member is passed to the native side as its ordinal, so SSH_OPTIONS_USER is 4 and
        /// SSH_OPTIONS_TIMEOUT is 9; inserting or reordering a member shifts every later value and
        /// sets the wrong option.
        /// </summary>
        public enum ssh_options_e : int
        {
            SSH_OPTIONS_HOST,
            SSH_OPTIONS_PORT,
            SSH_OPTIONS_PORT_STR,
            SSH_OPTIONS_FD,
            SSH_OPTIONS_USER,
            SSH_OPTIONS_SSH_DIR,
            SSH_OPTIONS_IDENTITY,
            SSH_OPTIONS_ADD_IDENTITY,
            SSH_OPTIONS_KNOWNHOSTS,
            SSH_OPTIONS_TIMEOUT,
            SSH_OPTIONS_TIMEOUT_USEC,
            SSH_OPTIONS_SSH1,
            SSH_OPTIONS_SSH2,
            SSH_OPTIONS_LOG_VERBOSITY,
            SSH_OPTIONS_LOG_VERBOSITY_STR,
            SSH_OPTIONS_CIPHERS_C_S,
            SSH_OPTIONS_CIPHERS_S_C,
            SSH_OPTIONS_COMPRESSION_C_S,
            SSH_OPTIONS_COMPRESSION_S_C,
            SSH_OPTIONS_PROXYCOMMAND,
            SSH_OPTIONS_BINDADDR,
            SSH_OPTIONS_STRICTHOSTKEYCHECK,
            SSH_OPTIONS_COMPRESSION,
            SSH_OPTIONS_COMPRESSION_LEVEL,
            SSH_OPTIONS_KEY_EXCHANGE,
            SSH_OPTIONS_HOSTKEYS,
            SSH_OPTIONS_GSSAPI_SERVER_IDENTITY,
            SSH_OPTIONS_GSSAPI_CLIENT_IDENTITY,
            SSH_OPTIONS_GSSAPI_DELEGATE_CREDENTIALS,
            SSH_OPTIONS_HMAC_C_S,
            SSH_OPTIONS_HMAC_S_C,
            SSH_OPTIONS_PASSWORD_AUTH,
            SSH_OPTIONS_PUBKEY_AUTH,
            SSH_OPTIONS_KBDINT_AUTH,
            SSH_OPTIONS_GSSAPI_AUTH,
            SSH_OPTIONS_GLOBAL_KNOWNHOSTS,
            SSH_OPTIONS_NODELAY,
            SSH_OPTIONS_PUBLICKEY_ACCEPTED_TYPES,
            SSH_OPTIONS_PROCESS_CONFIG,
            SSH_OPTIONS_REKEY_DATA,
            SSH_OPTIONS_REKEY_TIME,
            SSH_OPTIONS_RSA_MIN_SIZE,
            SSH_OPTIONS_IDENTITY_AGENT
        };

        /// <summary>
        /// Ordinals are SHA1 = 0, MD5 = 1 and SHA256 = 2.
        /// </summary>
        public enum ssh_publickey_hash_type : int
        {
            SSH_PUBLICKEY_HASH_SHA1,
            SSH_PUBLICKEY_HASH_MD5,
            SSH_PUBLICKEY_HASH_SHA256
        }

        [DllImport("ssh")]
        public static extern int ssh_init();

        [DllImport("ssh")]
        public static extern IntPtr ssh_new();

        [DllImport("ssh")]
        public static extern void ssh_free(IntPtr session);

        [DllImport("ssh")]
        public static extern int ssh_finalize();

        [DllImport("ssh")]
        public static extern int ssh_get_server_publickey(IntPtr session, out IntPtr key);

        [DllImport("ssh")]
        public static extern int ssh_get_publickey_hash(IntPtr key, ssh_publickey_hash_type type, out byte[] hash, out nuint hlen);

        [DllImport("ssh")]
        public static extern void ssh_key_free(IntPtr key);

        /// <summary>
        /// The value pointer must point to native memory in the form the chosen option expects, for
        /// example a null-terminated string for SSH_OPTIONS_HOST.
        /// </summary>
        [DllImport("ssh")]
        public static extern int ssh_options_set(IntPtr session, ssh_options_e type, IntPtr value);

        [DllImport("ssh")]
        public static extern int ssh_connect(IntPtr session);

        [DllImport("ssh")]
        public static extern void ssh_disconnect(IntPtr session);

        /// <summary>
        /// A byte[] is passed as a pointer to its first element with no terminator added, so each
        /// array must already end in a zero byte.
        /// </summary>
        [DllImport("ssh")]
        public static extern int ssh_userauth_password(IntPtr session, byte[] username, byte[] password);

        [DllImport("ssh")]
        public static extern int ssh_userauth_none(IntPtr session, byte[] username);

        /// <summary>
        /// Returns a pointer into native memory that is read up to its zero byte; callers need an
        /// unsafe context to use it.
        /// </summary>
        [DllImport("ssh")]
        public static extern unsafe byte* ssh_get_error(IntPtr error);

        [DllImport("ssh")]
        public static extern int ssh_get_error_code(IntPtr error);

        [DllImport("ssh")]
        public static extern IntPtr ssh_channel_new(IntPtr session);

        [DllImport("ssh")]
        public static extern int ssh_channel_open_session(IntPtr channel);

        [DllImport("ssh")]
        public static extern int ssh_channel_request_shell(IntPtr channel);

        [DllImport("ssh")]
        public static extern void ssh_channel_set_blocking(IntPtr channel, int blocking);

        [DllImport("ssh")]
        public static extern int ssh_channel_request_pty(IntPtr channel);

        [DllImport("ssh")]
        public static extern int ssh_channel_change_pty_size(IntPtr channel, int cols, int rows);

        /// <summary>
        /// The terminal array needs a trailing zero byte, just like the other string arguments.
        /// </summary>
        [DllImport("ssh")]
        public static extern int ssh_channel_request_pty_size(IntPtr channel, byte[] terminal, int cols, int rows);
        [DllImport("ssh")]
        public static extern void ssh_channel_free(IntPtr channel);

        [DllImport("ssh")]
        public static extern int ssh_channel_close(IntPtr channel);

        [DllImport("ssh")]
        public static extern int ssh_channel_request_exec(IntPtr channel, byte[] cmd);

        /// <summary>
        /// The native side writes up to count bytes into the pinned array, so count must not exceed
        /// buf.Length.
        /// </summary>
        [DllImport("ssh")]
        public static extern int ssh_channel_read_timeout(IntPtr channel, byte[] buf, int count, int is_stderr, int timeout_ms);

        [DllImport("ssh")]
        public static extern int ssh_channel_read(IntPtr channel, byte[] buf, int count, int is_stderr);


        [DllImport("ssh")]
        public static extern int ssh_channel_read_nonblocking(IntPtr channel, byte[] buf, int count, int is_stderr);


        /// <summary>
        /// count bytes are read from the start of buf, so count must not exceed buf.Length.
        /// </summary>
        [DllImport("ssh")]
        public static extern int ssh_channel_write(IntPtr channel, byte[] buf, int count);

        [DllImport("ssh")]
        public static extern int ssh_channel_send_eof(IntPtr channel);

        [DllImport("ssh")]
        public static extern int ssh_channel_request_send_signal(IntPtr channel, byte[] sig);

        [DllImport("ssh")]
        public static extern int ssh_channel_is_eof(IntPtr channel);

        [DllImport("ssh")]
        public static extern int ssh_channel_is_open(IntPtr channel);

        /// <summary>
        /// The struct is passed by reference as a pointer to the caller's copy, and Cdecl is named
        /// explicitly here, unlike the other imports, which use the platform default.
        /// </summary>
        [DllImport("ssh", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ssh_set_channel_callbacks(IntPtr channel, ref ssh_channel_callbacks_struct cb);
        [DllImport("ssh", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ssh_remove_channel_callbacks(IntPtr channel, ref ssh_channel_callbacks_struct cb);
        [DllImport("ssh", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ssh_channel_get_exit_status(IntPtr channel);
    }
}
