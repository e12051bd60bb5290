#!/usr/bin/env bash
# Restores and builds every project in Coolendar2.slnx, then runs every test project of the solution under Mono.
# Exits non-zero when the build or any test fails.
set -uo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
if ! command -v mono >/dev/null || ! command -v mono-service >/dev/null; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete >/dev/null
fi
dotnet build Coolendar2.slnx -c Release -nologo -clp:ErrorsOnly || exit 1
packages="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')"
runner="$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
status=0 passed=0 failed=0
for project in $(grep -o 'tests/[^"]*\.Tests\.csproj' Coolendar2.slnx); do
  name="$(basename "$project" .csproj)"
  dll="$(dirname "$project")/bin/Release/$name.dll"
  xml="$(mktemp)"
  mono "$runner" "$dll" -noshadow -xml "$xml" || status=1
  passed=$((passed + $(grep -o 'result="Pass"' "$xml" | wc -l)))
  failed=$((failed + $(grep -o 'result="Fail"' "$xml" | wc -l)))
  rm -f "$xml"
done
echo "$passed passed, $failed failed"
[ "$failed" -eq 0 ] || status=1
exit $status
