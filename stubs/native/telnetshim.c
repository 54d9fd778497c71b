/*
 * Stand-in for the wrapper functions the server imports from "libtelnet" beside libtelnet's own
 * (Service/Telnet/TelnetLib.cs): RegisterCallback, WinInitTelnetHandle, LinuxInitTelnetHandle.
 * Built as libtelnet.so linked against Debian's libtelnet.so.2, so telnet_send, telnet_recv and
 * telnet_free resolve through it. Received text goes to the read callback, bytes to put on the
 * wire go to the write callback; both get the handle that the server keys its clients by.
 */
#include <stdint.h>
#include <stddef.h>
#include <libtelnet.h>

typedef void (*telnet_cb)(void *telnet, const uint8_t *buffer, uint64_t size);

static telnet_cb read_cb;
static telnet_cb write_cb;

/* Echo and suppress-go-ahead are accepted from the server; every other option is refused. */
static const telnet_telopt_t telopts[] = {
	{ TELNET_TELOPT_ECHO, TELNET_WONT, TELNET_DO },
	{ TELNET_TELOPT_SGA, TELNET_WILL, TELNET_DO },
	{ -1, 0, 0 }
};

void RegisterCallback(telnet_cb rcb, telnet_cb wcb)
{
	read_cb = rcb;
	write_cb = wcb;
}

static void handler(telnet_t *telnet, telnet_event_t *ev, void *user_data)
{
	(void)user_data;
	if (ev->type == TELNET_EV_DATA && read_cb)
		read_cb(telnet, (const uint8_t *)ev->data.buffer, ev->data.size);
	else if (ev->type == TELNET_EV_SEND && write_cb)
		write_cb(telnet, (const uint8_t *)ev->data.buffer, ev->data.size);
}

/* The stand-in treats Windows and Linux targets alike. */
telnet_t *WinInitTelnetHandle(void) { return telnet_init(telopts, handler, 0, NULL); }

telnet_t *LinuxInitTelnetHandle(void) { return telnet_init(telopts, handler, 0, NULL); }
