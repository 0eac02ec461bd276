#!/bin/bash
# Builds and starts the example under Mono.
set -e
cd "$(dirname "$0")"
dotnet build Example.csproj -c Release -nologo -v q
mono bin/Release/net48/Example.exe
