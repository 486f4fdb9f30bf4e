#!/usr/bin/env bash
# Builds if needed and starts the tray program under Mono, on a virtual display when DISPLAY is unset.
set -euo pipefail
cd "$(dirname "$0")"
exe=Allavan.LocalReinforce/bin/Debug/net48/Allavan.LocalReinforce.exe
[ -f "$exe" ] || dotnet build Allavan.LocalReinforce.slnx -nologo -v q
. stubs/env.sh
# Registers the K12ScorePaper stand-in as HKEY_CLASSES_ROOT\K12ScorePaper in Mono's registry.
reg=${MONO_REGISTRY_PATH:-/etc/mono/registry}/ClassesRoot/k12scorepaper
mkdir -p "$reg"
printf '<values>\n<value name="URL Protocol"\ntype="string">%s</value>\n</values>\n' "$stubs/K12ScorePaper/K12ScorePaper" >"$reg/values.xml"
# The stand-in for the platform's web server (uploads, update) on localhost:8088, stopped on exit;
# UPDATE_VERSION is the newest version it offers.
mkdir -p stubs/server/bin/www
cp stubs/server/setup stubs/server/bin/www/
python3 stubs/server/server.py --version "${UPDATE_VERSION:-1.0.1}" >stubs/server/bin/server.log 2>&1 &
trap 'kill $(jobs -p) 2>/dev/null || true' EXIT
if [ -z "${DISPLAY:-}" ]; then
    Xvfb :77 -screen 0 1280x800x24 >/dev/null 2>&1 &
    export DISPLAY=:77
    sleep 1
fi
mono "$exe" "$@"
