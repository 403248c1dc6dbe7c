#!/usr/bin/env bash
# Builds every part into the install folder out/ and runs the tests under Mono, with the
# SQL Server stand-in (stubs/SqlServer) running on PostgreSQL.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
# The tests keep their settings (Mono's registry) and event log in folders of their own.
export MONO_REGISTRY_PATH="$PWD/out/test-data/registry"
export MONO_EVENTLOG_TYPE="local:$PWD/out/test-data/eventlog"
rm -rf "$PWD/out/test-data"
mkdir -p "$MONO_REGISTRY_PATH" "${MONO_EVENTLOG_TYPE#local:}"
dotnet build Transact.sln -nologo -v q
stubs/SqlServer/start.sh
# Windows of the programs under test need an X display: a virtual one when none is set.
run=""
[ -n "${DISPLAY:-}" ] || run="xvfb-run -a"
$run dotnet test tests/Transact.Tests/Transact.Tests.csproj --no-build -nologo
