#!/usr/bin/env bash
# Builds the solution and runs the xunit tests under Mono. Each test folder runs in its own process, as each
# Rhino start is one (plug-ins hook process-wide events that stay for the process's life). Prints xunit's
# summary; with arguments (e.g. -class X), one run with those filters.
set -eo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
dotnet build tests/Soltavex.Tests.csproj -nologo -v q -clp:ErrorsOnly
packages="$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')"
# WinForms (menus and forms the code builds) needs a display: a virtual one when there is none.
xvfb=(); [ -z "$DISPLAY" ] && command -v xvfb-run >/dev/null && xvfb=(xvfb-run -a)
# Each run has a home of its own (removed after), so that no test writes the user's own files.
run() {
  local home rc=0; home=$(mktemp -d)
  HOME=$home XDG_CONFIG_HOME=$home/.config timeout 900 "${xvfb[@]}" mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" bin/Soltavex.Tests/Soltavex.Tests.dll -noshadow -noappdomain "$@" || rc=$?
  rm -rf "$home"; return $rc
}
if [ $# -gt 0 ]; then run "$@"; exit; fi
total=0; errors=0; failed=0; skipped=0; status=0
for dir in tests/*/; do
  area=$(basename "$dir")
  log=$(mktemp)
  run -namespace "Soltavex.Tests.$area" 2>&1 | tee "$log" || status=1
  line=$(grep -E "Total: [0-9]+" "$log" | tail -1); rm -f "$log"
  [ -z "$line" ] && { errors=$((errors + 1)); status=1; continue; }
  total=$((total + $(echo "$line" | sed -E 's/.*Total: ([0-9]+).*/\1/')))
  errors=$((errors + $(echo "$line" | sed -E 's/.*Errors: ([0-9]+).*/\1/')))
  failed=$((failed + $(echo "$line" | sed -E 's/.*Failed: ([0-9]+).*/\1/')))
  skipped=$((skipped + $(echo "$line" | sed -E 's/.*Skipped: ([0-9]+).*/\1/')))
done
echo "=== ALL AREAS === Total: $total, Errors: $errors, Failed: $failed, Skipped: $skipped"
exit $status
