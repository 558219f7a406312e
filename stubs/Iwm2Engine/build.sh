#!/usr/bin/env bash
# Builds the stand-in for the reader template engine library (iwm2_engine.c) as
# OUTDIR/libiwm2_engine.so, the name MultiConf.exe.config maps IWM2_DLL.dll to.
# Usage: bash stubs/Iwm2Engine/build.sh [OUTDIR]   (default: bin/ of the checkout)
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
out="${1:-$here/../../bin}"
mkdir -p "$out"
gcc -shared -fPIC -O2 -I/usr/include/PCSC -o "$out/libiwm2_engine.so" "$here/iwm2_engine.c" -lpcsclite
