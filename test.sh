#!/usr/bin/env bash
# Builds everything, stand-ins included, and runs all tests under Mono and Xvfb.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Allavan.LocalReinforce.slnx -nologo -v q
. stubs/env.sh
xvfb-run -a -s "-screen 0 1280x800x24" dotnet test tests/Allavan.LocalReinforce.Tests.csproj --no-build -nologo "$@"
