#!/usr/bin/env bash
# Builds the program, the stub API server and the tests, then runs the tests under Mono.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build lorlatra.sln -nologo -v q
packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
MONO_IOMAP=all mono "$packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" \
    tests/bin/Debug/net48/lorlatra.Tests.dll "$@"
