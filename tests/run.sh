#!/usr/bin/env bash
# Builds the solution and runs the xunit tests under Mono. Prints xunit's summary.
set -eo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
dotnet build tests/Soltavex.Tests.csproj -nologo -v q -clp:ErrorsOnly
packages="$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')"
# WinForms (menus and forms the code builds) needs a display: a virtual one when there is none.
run=(); [ -z "$DISPLAY" ] && command -v xvfb-run >/dev/null && run=(xvfb-run -a)
"${run[@]}" mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" bin/Soltavex.Tests/Soltavex.Tests.dll -noshadow "$@"
