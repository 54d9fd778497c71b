/*
 * Stand-in for the tray-icon pipe library the server loads as "PipeServer"
 * (Service/IconManager.cs). There is no tray icon: the data is accepted and dropped.
 */
#include <stdint.h>

typedef struct { int32_t event; uint16_t Data1[128]; } IconData; /* 260 bytes, UTF-16 text */

int32_t SendGARBEMEXData(IconData *data) { (void)data; return 0; }

void StartServerPipe(void (*receive)(IconData data)) { (void)receive; }
