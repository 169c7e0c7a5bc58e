#!/usr/bin/env python3
"""Stand-in for the two KFORCE force plates (left and right) on their USB serial ports.

Each plate is a pseudo-terminal linked as /dev/ttyUSB<n> (the first two free numbers), where
Mono's SerialPort.GetPortNames lists it (a dangling link there is replaced); the links are
removed on exit (SIGINT, SIGTERM, or the process that started it ending). Each plate reads
one-byte commands (the values of StaticVRByteCode):
  0x01 GET_NAME                answers its name, "KFORCEPlateL" or "KFORCEPlateR"
  0x02 STOP_DATAFLOW           stops the frames
  0x03 START_DATAFLOW          starts the frames
  0x04 SET_FREQUENCY_75HZ      sets the frame rate to 75 Hz (the rate it starts with)
  0x05 START_SOLVIRA_PROTOCOL  accepted
While the flow runs it sends frames: FF FF FE, two unused bytes (00 00), then the loads of its
RearLeft, RearRight, FrontRight and FrontLeft sensors as 24-bit big-endian in 1/10000 kg.

Loads in kg, per plate in the order front-left, front-right, rear-left, rear-right:
  --left 4,6,5,5 --right 8,8,7,7      given once, or
  --file loads.txt                    a file reread when it changes, lines "left 4 6 5 5" and
                                      "right 8 8 7 7" (a missing or unreadable file keeps the last loads)
Prints "KFORCEPlateL /dev/ttyUSB<n>" and "KFORCEPlateR /dev/ttyUSB<m>" once the ports are ready.
Opening the ports needs the serial shim (stubs/devices/env.sh) in the program that opens them.
"""
import argparse
import errno
import os
import pty
import select
import signal
import sys
import time
import tty

GET_NAME, STOP_DATAFLOW, START_DATAFLOW, SET_FREQUENCY_75HZ, START_SOLVIRA_PROTOCOL = 1, 2, 3, 4, 5
SIDES = ("left", "right")


def parse_loads(text):
    try:
        values = [float(v) for v in text.replace(",", " ").split()]
    except ValueError:
        values = []
    if len(values) != 4:
        raise argparse.ArgumentTypeError("four loads in kg expected (front-left front-right rear-left rear-right): " + text.strip())
    return values


class Plate:
    def __init__(self, name, number):
        self.name = name
        self.master, self.slave = pty.openpty()
        tty.setraw(self.slave)  # the slave stays open here: the master never sees the port as hung up
        os.set_blocking(self.master, False)
        self.link = "/dev/ttyUSB%d" % number
        if os.path.lexists(self.link):  # a link left dangling by a stand-in that was killed
            os.unlink(self.link)
        os.symlink(os.ttyname(self.slave), self.link)
        self.flowing = False
        self.period = 1 / 75
        self.next_frame = 0.0
        self.loads = [0.0] * 4

    def write(self, data):
        try:
            os.write(self.master, data)
        except OSError as e:  # a full buffer (nobody reading) drops the frame, as a wire would
            if e.errno not in (errno.EAGAIN, errno.EIO):
                raise

    def command(self, byte, verbose):
        if verbose:
            print("%s <- 0x%02X" % (self.name, byte), file=sys.stderr, flush=True)
        if byte == GET_NAME:
            self.write(self.name.encode("ascii"))
        elif byte == STOP_DATAFLOW:
            self.flowing = False
        elif byte == START_DATAFLOW:
            if not self.flowing:
                self.next_frame = time.monotonic()
            self.flowing = True
        elif byte == SET_FREQUENCY_75HZ:
            self.period = 1 / 75

    def frame(self):
        front_left, front_right, rear_left, rear_right = self.loads
        data = bytearray(b"\xFF\xFF\xFE\x00\x00")
        for kg in (rear_left, rear_right, front_right, front_left):
            data += min(max(int(round(kg * 10000)), 0), 0xFFFFFF).to_bytes(3, "big")
        return bytes(data)

    def close(self):
        try:
            if os.path.islink(self.link) and os.readlink(self.link) == os.ttyname(self.slave):
                os.unlink(self.link)
        except OSError:
            pass
        os.close(self.master)
        os.close(self.slave)


def free_numbers(count):
    numbers, n = [], 0
    while len(numbers) < count:
        if not os.path.exists("/dev/ttyUSB%d" % n):
            numbers.append(n)
        n += 1
    return numbers


class LoadFile:
    def __init__(self, path):
        self.path, self.stamp = path, None

    def read(self, plates):
        try:
            stamp = os.stat(self.path).st_mtime_ns
            if stamp == self.stamp:
                return
            self.stamp = stamp
            loads = {}
            with open(self.path) as f:
                for line in f:
                    parts = line.split(None, 1)
                    if len(parts) == 2 and parts[0].lower() in SIDES:
                        loads[SIDES.index(parts[0].lower())] = parse_loads(parts[1])
            for side, values in loads.items():
                plates[side].loads = values
        except (OSError, argparse.ArgumentTypeError) as e:
            print("kforce_plates: %s" % e, file=sys.stderr, flush=True)


def main():
    parser = argparse.ArgumentParser(description="Stand-in for the two KFORCE force plates.")
    parser.add_argument("--left", type=parse_loads, default=[0.0] * 4, help="FL,FR,RL,RR in kg")
    parser.add_argument("--right", type=parse_loads, default=[0.0] * 4, help="FL,FR,RL,RR in kg")
    parser.add_argument("--file", help="loads file, reread when it changes")
    parser.add_argument("-v", "--verbose", action="store_true", help="print the commands received")
    args = parser.parse_args()

    plates = []
    stop = []
    signal.signal(signal.SIGTERM, lambda *_: stop.append(1))
    signal.signal(signal.SIGINT, lambda *_: stop.append(1))
    try:
        for name, number in zip(("KFORCEPlateL", "KFORCEPlateR"), free_numbers(2)):
            plates.append(Plate(name, number))
        plates[0].loads, plates[1].loads = args.left, args.right
        load_file = LoadFile(args.file) if args.file else None
        for plate in plates:
            print(plate.name, plate.link, flush=True)

        next_check = 0.0
        parent = os.getppid()
        while not stop and os.getppid() == parent:  # the program that started it has gone: stop
            now = time.monotonic()
            if load_file and now >= next_check:
                load_file.read(plates)
                next_check = now + 0.1
            for plate in plates:
                while plate.flowing and plate.next_frame <= now:
                    plate.write(plate.frame())
                    plate.next_frame += plate.period
                    if now - plate.next_frame > 1:  # fell far behind: resume from now
                        plate.next_frame = now
            waits = [p.next_frame - now for p in plates if p.flowing] + [0.1]
            try:
                ready, _, _ = select.select([p.master for p in plates], [], [], max(0.0, min(waits)))
            except InterruptedError:
                continue
            for plate in plates:
                if plate.master in ready:
                    try:
                        data = os.read(plate.master, 256)
                    except OSError:
                        data = b""
                    for byte in data:
                        plate.command(byte, args.verbose)
    finally:
        for plate in plates:
            plate.close()


if __name__ == "__main__":
    main()
