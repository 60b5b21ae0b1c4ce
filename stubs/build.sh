#!/bin/sh
# Builds the stand-in (tablestub.c) under the name of each outside program, into stubs/bin.
set -e
cd "$(dirname "$0")"
mkdir -p bin
for name in TriInput WinTouchDriver TelremexApp ScreenRotator FreeVK DisplaySwitch TBLstarter; do
    gcc -O2 -o "bin/$name.exe" tablestub.c
done
