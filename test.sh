#!/usr/bin/env bash
# Builds both programs and runs all their tests: the script side's under mono, WELLEVIO's under Xvfb.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build 001_Scripts/tests/ScriptsTests.csproj
dotnet build 001_Scripts/example/Example.csproj
dotnet build 002_WELLEVIO/tests/WELLEVIOTests.csproj
packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" 001_Scripts/tests/bin/Debug/net48/ScriptsTests.dll
mono 001_Scripts/example/bin/Debug/net48/Example.exe >/dev/null  # the scripts' example run on the engine stand-in must start and finish
ALSOFT_DRIVERS=null xvfb-run -a dotnet test 002_WELLEVIO/tests/WELLEVIOTests.csproj --no-build
