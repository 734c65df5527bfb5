#!/usr/bin/env bash
# Builds every project and runs the tests under Mono; ends with "N passed, N failed".
set -eo pipefail
cd "$(dirname "$0")"
dotnet build CalvaNex.sln -c Debug -nologo -v q
runner="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
out=tests/CalvaNex.Tests/bin/Debug/net48
rm -f "$out/results.xml"
(cd "$out" && xvfb-run -a mono "$runner" CalvaNex.Tests.dll -noshadow -parallel none -xml results.xml "$@") || true
[ -f "$out/results.xml" ] || { echo "0 passed, 1 failed"; exit 1; }
passed=$(grep -o '<assembly [^>]*' "$out/results.xml" | grep -o ' passed="[0-9]*"' | grep -o '[0-9]*')
failed=$(grep -o '<assembly [^>]*' "$out/results.xml" | grep -o ' failed="[0-9]*"' | grep -o '[0-9]*')
errors=$(grep -o '<assembly [^>]*' "$out/results.xml" | grep -o ' errors="[0-9]*"' | grep -o '[0-9]*')
failed=$((failed + errors))
echo "$passed passed, $failed failed"
[ "$failed" -eq 0 ] && [ "$passed" -gt 0 ]
