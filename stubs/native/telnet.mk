# libtelnet.so: the telnet wrapper stand-in (telnetshim.c) on top of Debian's libtelnet.so.2
# (apt-get install libtelnet-dev).
build/libtelnet.so: telnetshim.c
	@mkdir -p build
	$(CC) -O2 -Wall -fPIC -shared -o $@ $< -l:libtelnet.so.2
