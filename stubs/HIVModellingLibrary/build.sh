#!/usr/bin/env bash
# Builds the engine stand-in as a shared library in the folder given (default: this folder).
# Mono looks up DllImport("HIVModellingLibrary.dll") as libHIVModellingLibrary.so, among others.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
out=${1:-$here}
mkdir -p "$out"
gcc -std=c99 -O2 -Wall -shared -fPIC -o "$out/libHIVModellingLibrary.so" "$here/HIVModellingLibrary.c" -lm
