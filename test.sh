#!/bin/bash
# Builds the game, the stand-ins and the tests, and runs the tests under Mono.
set -e
cd "$(dirname "$0")"
dotnet build tests/Tests.csproj -c Release -nologo -v q
export STANDIN_DATA_PATH="$(mktemp -d)"
pkgs=$(dotnet nuget locals global-packages -l | sed "s/^global-packages: //")
mono "$pkgs/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/bin/Release/net48/Tests.dll -parallel none -noshadow
