#!/bin/sh
# Stand-in for the cash drawer on a serial port (Cekmece.Ac()): a pseudo-terminal made with socat behind
# the port name the library opens, appending every byte that reaches the drawer to a file.
#   stubs/Cekmece/cekmece.sh COM7 /tmp/cekmece.bin
# Mono's SerialPort opens a "COM…" name as a path, relative to the program's working folder, so start this
# from that folder; the program opening the port runs with hatlar.so preloaded (see hatlar.c).
exec socat -u PTY,link="$1",rawer OPEN:"$2",creat,append
