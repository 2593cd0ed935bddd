#!/usr/bin/env bash
# Builds the site and the tests, reloads the private PostgreSQL database from db/, runs the xunit tests
# under Mono. Extra arguments go to xunit.console (e.g. -class Welririx.CDR.Tests.SomeTests).
cd "$(dirname "$0")/.."
dotnet build Welririx.CDR.csproj -nologo -v q || { echo "test.sh: build failed" >&2; exit 1; }
WX_DB_RESET=1 source scripts/pg.sh || { echo "test.sh: PostgreSQL failed" >&2; exit 1; }
TESTS=tests/Welririx.CDR.Tests.csproj
if [ ! -f "$TESTS" ]; then echo "test.sh: $TESTS missing, no tests to run"; exit 0; fi
dotnet build "$TESTS" -nologo -v q || { echo "test.sh: test build failed" >&2; exit 1; }
export WX_DB
NUGET=${NUGET_PACKAGES:-$(dotnet nuget locals global-packages -l | sed 's/^global-packages: *//')}
RUNNER=${NUGET%/}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe
DLL=$(find tests/bin -name Welririx.CDR.Tests.dll -printf '%T@ %p\n' 2>/dev/null | sort -rn | head -1 | cut -d' ' -f2-)
[ -f "$RUNNER" ] && [ -f "$DLL" ] || { echo "test.sh: missing $RUNNER or test dll" >&2; exit 1; }
LOG=$(mktemp /tmp/welririx-xunit.XXXXXX)
mono --debug "$RUNNER" "$DLL" -nocolor "$@" 2>&1 | tee "$LOG"
rc=${PIPESTATUS[0]}
sum=$(grep -o 'Total: [0-9]*, Errors: [0-9]*, Failed: [0-9]*, Skipped: [0-9]*' "$LOG" | tail -1)
rm -f "$LOG"
[ -n "$sum" ] || { echo "test.sh: no xunit summary (exit $rc)" >&2; exit 1; }
read -r total errors failed skipped <<<"$(echo "$sum" | tr -dc '0-9 ' | tr -s ' ')"
echo "$((total - failed - skipped)) passed, $((failed + errors)) failed, $skipped skipped"
[ $((failed + errors)) = 0 ] && [ "$rc" = 0 ]
