#!/usr/bin/env python3
"""Stands in for the ProSimu P5MP motion platform (four electric cylinders) on its serial port.

The program opens the platform as COM<n> under the Windows name \\\\.\\COM<n>; Mono opens that
name as a plain path relative to the working directory (MONO_IOMAP=all leaves it as it is). This
stand-in makes a pseudo-terminal and links it there under that very name, so start it in the
program's working directory with the COMIndex of MotionVR.settings:

    python3 stubs/devices/p5mp_platform.py 7            # or: ... 7 --dir /path/to/workdir

Mono sets DTR/RTS on the port, which a pseudo-terminal lacks: start the program with the shim of
stubs/devices/env.sh (`. stubs/devices/env.sh`). Each frame the platform receives is 14 bytes:
AA, the type (01 init, 02 position), 8 data bytes, the CRC-16/XMODEM of the first 10 bytes (big
endian), 55 00. The stand-in checks the CRC and prints the frame: "init power cap N" (the cap out
of 65535) or "cylinders A B C D" (the four big-endian cylinder values). A position frame repeating
the previous values is not printed again. A frame whose CRC or ending is wrong is printed as
"bad frame" with its bytes; bytes before a frame's AA are skipped. SIGTERM or Ctrl-C stops it and
removes the link.
"""
import argparse
import os
import signal
import sys
import tty

FRAME = 14


def crc16_xmodem(data):
    crc = 0
    for byte in data:
        crc ^= byte << 8
        for _ in range(8):
            crc = ((crc << 1) ^ 0x1021) if crc & 0x8000 else (crc << 1)
            crc &= 0xFFFF
    return crc


class Receiver:
    """Collects the bytes read from the port and prints each complete frame."""

    def __init__(self, out):
        self.out = out
        self.buffer = b""
        self.last = None

    def feed(self, data):
        self.buffer += data
        while True:
            start = self.buffer.find(b"\xaa")
            if start < 0:
                self.buffer = b""
                return
            self.buffer = self.buffer[start:]
            if len(self.buffer) < FRAME:
                return
            frame = self.buffer[:FRAME]
            if frame[12:14] != b"\x55\x00" or crc16_xmodem(frame[:10]) != (frame[10] << 8 | frame[11]):
                self.out.write("bad frame " + frame.hex(" ").upper() + "\n")
                self.buffer = self.buffer[1:]
            else:
                self.buffer = self.buffer[FRAME:]
                self.print(frame)
            self.out.flush()

    def print(self, frame):
        if frame[1] == 0x01:
            self.out.write("init power cap %d\n" % (frame[3] << 8 | frame[4]))
            self.last = None
        elif frame[1] == 0x02:
            values = tuple(frame[2 + 2 * i] << 8 | frame[3 + 2 * i] for i in range(4))
            if values != self.last:
                self.out.write("cylinders %d %d %d %d\n" % values)
            self.last = values
        else:
            self.out.write("unknown frame " + frame.hex(" ").upper() + "\n")


def main():
    parser = argparse.ArgumentParser(description="ProSimu P5MP motion platform stand-in")
    parser.add_argument("com", type=int, help="COMIndex of MotionVR.settings")
    parser.add_argument("--dir", default=".", help="the program's working directory")
    args = parser.parse_args()

    master, slave = os.openpty()
    tty.setraw(slave)
    link = os.path.join(args.dir, "\\\\.\\COM%d" % args.com)
    if os.path.islink(link):
        os.remove(link)
    os.symlink(os.ttyname(slave), link)

    def stop(signum, frame):
        raise SystemExit(0)

    signal.signal(signal.SIGTERM, stop)
    signal.signal(signal.SIGINT, stop)
    try:
        print("P5MP stand-in on %s, linked at %s" % (os.ttyname(slave), os.path.abspath(link)), flush=True)
        receiver = Receiver(sys.stdout)
        while True:
            receiver.feed(os.read(master, 4096))
    finally:
        if os.path.islink(link):
            os.remove(link)


if __name__ == "__main__":
    main()
