#!/usr/bin/env bash
# Builds everything and runs all tests under Mono, one after another (the settings are static fields).
set -eu
cd "$(dirname "$0")/.."
dotnet build -nologo -v q
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
MONO_IOMAP=all mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
  tests/bin/Debug/net48/HotelIfc.Tests.dll -parallel none "$@"
