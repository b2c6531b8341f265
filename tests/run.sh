#!/usr/bin/env bash
# Builds the program (with the stand-ins in stubs/) and its tests, then runs the tests under Mono
# inside Xvfb, without shadow copying so the dllmap config beside the exe is found.
set -uo pipefail
cd "$(dirname "$0")/.."
dotnet build tests/DriveRecorderViewer.Tests.csproj -nologo -v q || exit 1
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
log=$(mktemp)
MONO_IOMAP=all xvfb-run -a mono "$runner" tests/bin/Debug/net48/DriveRecorderViewer.Tests.dll -noshadow | tee "$log"
rc=${PIPESTATUS[0]}
sed -nE 's/.*Total: ([0-9]+), Errors: ([0-9]+), Failed: ([0-9]+), Skipped: ([0-9]+).*/\1 \2 \3 \4/p' "$log" |
  while read -r total errors failed skipped; do
    echo "$((total - errors - failed - skipped)) passed, $((errors + failed)) failed, $skipped skipped"
  done
rm -f "$log"
exit "$rc"
