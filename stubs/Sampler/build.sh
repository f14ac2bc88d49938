#!/usr/bin/env bash
# Builds the native sampler stand-in (sampler.c) with this machine's gcc.
set -euo pipefail
here="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
mkdir -p "$here/bin"
gcc -shared -fPIC -O2 -Wall -o "$here/bin/libAudioPlugin_Juce4Unity_Sampler.so" "$here/sampler.c" -lpthread
