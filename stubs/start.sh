#!/bin/sh
# Starts the tool under Mono with its stand-ins, in the folder $GARVOBEX_WORK (default: run/):
# builds the tool and the chip stand-in there, with Chip.json and a copy of Apache24/; links a
# socat pseudo-terminal pair as $GARVOBEX_PORT (default /dev/ttyUSB0) for the tool and chip.pty for
# the chip stand-in (its output goes to device.log); preloads the serial-line shim; puts stubs/
# (cmd.exe) on PATH. Needs root (for /dev), an X display, and Debian's mono-complete, socat,
# apache2 and gcc.
set -e
stubs=$(cd "$(dirname "$0")" && pwd)
work=${GARVOBEX_WORK:-$(dirname "$stubs")/run}
port=${GARVOBEX_PORT:-/dev/ttyUSB0}
chip=${GARVOBEX_CHIP:-AmebaSmart}

mkdir -p "$work"
dotnet build "$stubs/ChipDevice/ChipDevice.csproj" -o "$work" -v q -nologo > "$work/build.log" || { cat "$work/build.log"; exit 1; }
gcc -shared -fPIC -o "$work/libserialshim.so" "$stubs/serialshim/serialshim.c" -ldl
[ -d "$work/Apache24" ] || cp -r "$stubs/Apache24" "$work/"

socat pty,raw,echo=0,link="$port" pty,raw,echo=0,link="$work/chip.pty" &
socat_pid=$!
while [ ! -e "$port" ] || [ ! -e "$work/chip.pty" ]; do sleep 0.1; done
mono "$work/ChipDevice.exe" "$work/chip.pty" "$chip" > "$work/device.log" 2>&1 &
device_pid=$!
trap 'kill $device_pid $socat_pid 2>/dev/null' EXIT

cd "$work"
PATH="$stubs:$PATH" MONO_IOMAP=all LD_PRELOAD="$work/libserialshim.so" mono GarvoBex.exe
