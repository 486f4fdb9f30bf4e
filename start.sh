#!/usr/bin/env bash
# Builds if needed and starts the tray program under Mono, on a virtual display when DISPLAY is unset.
set -euo pipefail
cd "$(dirname "$0")"
exe=001_AllavanLocalReinforce/bin/Debug/net48/Allavan.LocalReinforce.exe
[ -f "$exe" ] || dotnet build Allavan.LocalReinforce.slnx -nologo -v q
. stubs/env.sh
if [ -z "${DISPLAY:-}" ]; then
    Xvfb :77 -screen 0 1280x800x24 >/dev/null 2>&1 &
    trap 'kill $!' EXIT
    export DISPLAY=:77
    sleep 1
fi
mono "$exe" "$@"
