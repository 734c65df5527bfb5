#!/usr/bin/env bash
# Builds and starts the program from its output folder (the code keeps its folders under the working directory).
set -eo pipefail
cd "$(dirname "$0")"
dotnet build 001_CalvaNex/CalvaNex.PlatForm.csproj -c Debug -nologo -v q
cd 001_CalvaNex/bin/Debug/net48
if [ -n "$DISPLAY" ]; then exec mono CalvaNex.PlatForm.exe "$@"; fi
exec xvfb-run -a mono CalvaNex.PlatForm.exe "$@"
