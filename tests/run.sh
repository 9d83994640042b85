#!/usr/bin/env bash
# Builds the library and its tests, then runs every test under Mono and Xvfb.
set -e
unset http_proxy HTTP_PROXY https_proxy HTTPS_PROXY
export no_proxy=127.0.0.1,localhost
cd "$(dirname "$0")/.."
dotnet build tests/Tests.csproj -nologo -v q
xvfb-run -a mono .packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe tests/bin/Debug/net48/Tests.dll -noshadow "$@"
