#!/usr/bin/env bash
# Builds the C stand-ins for the Windows modules into stubs/native/bin/lib<Name>.so
# (Mono loads lib<Name>.so for DllImport("<Name>.dll")).
set -euo pipefail
cd "$(dirname "$0")"
mkdir -p bin
for src in Boost Defrag Diagnose Drivers ProcessMonitor GameScanner K_FPS GamepadStub VideoEditor PWM WinGeo; do
  gcc -std=gnu11 -O2 -fPIC -shared -fvisibility=hidden -Wall -Wno-format-truncation \
      -o "bin/lib$src.so" "$src.c" -lpthread
done
