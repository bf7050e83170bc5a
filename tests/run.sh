#!/bin/sh
# Builds the serial-line shim and runs the tests under Mono with what the program's start command
# gives it: the shim preloaded, MONO_IOMAP=all, and stubs/ (cmd.exe) on PATH. Needs an X display.
set -e
top=$(cd "$(dirname "$0")/.." && pwd)
mkdir -p "$top/tests/bin"
gcc -shared -fPIC -o "$top/tests/bin/libserialshim.so" "$top/stubs/serialshim/serialshim.c" -ldl
PATH="$top/stubs:$PATH" MONO_IOMAP=all LD_PRELOAD="$top/tests/bin/libserialshim.so" dotnet test "$top/tests/GarvoBex.Tests.csproj" "$@"
