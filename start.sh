#!/usr/bin/env bash
# Builds and starts the program under Mono with the stand-ins from stubs/: the shop platforms'
# server on 127.0.0.1:PORT (default 8765), stubs/ on PATH (explorer, regsvr32) and the registry's
# Run key made. Usage: xvfb-run -a ./start.sh [PORT] [-autostart]
set -e
cd "$(dirname "$0")"
PORT=${1:-8765}
shift || true
dotnet build PelneRel.csproj -v q -nologo
mkdir -p ~/.mono/registry/CurrentUser/software/microsoft/windows/currentversion/run
python3 stubs/shop_server.py "$PORT" stubs/shop_data.json &
trap 'kill $!' EXIT
PATH="$PWD/stubs:$PATH" mono bin/Debug/net48/PelneRel.exe "$@"
