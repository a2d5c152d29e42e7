#!/usr/bin/env bash
# Builds everything and runs all tests under Mono (with a virtual display where none is set).
set -o pipefail
cd "$(dirname "$0")/.."
dotnet build J2kViewer.sln -v q -nologo || exit 1
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
cmd=(mono "$runner" tests/bin/Debug/net48/Tests.dll -noshadow -parallel none)
[ -n "$DISPLAY" ] || cmd=(xvfb-run -a -s "-screen 0 1280x1024x24" "${cmd[@]}")
"${cmd[@]}" 2>&1 | tee /tmp/xunit.out
status=$?
summary=$(grep -oE "Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+, Skipped: [0-9]+" /tmp/xunit.out | tail -1)
total=$(echo "$summary" | sed -E 's/Total: ([0-9]+).*/\1/')
failed=$(echo "$summary" | sed -E 's/.*Failed: ([0-9]+).*/\1/')
skipped=$(echo "$summary" | sed -E 's/.*Skipped: ([0-9]+)/\1/')
[ -n "$summary" ] || { echo "0 passed, 1 failed"; exit 1; }
echo "$((total - failed - skipped)) passed, $failed failed, $skipped skipped"
exit $status
