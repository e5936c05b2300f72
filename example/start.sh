#!/usr/bin/env bash
# Starts the program: the licence server stand-in on 127.0.0.1, the host in example/ pointed at it
# (UNITY_WWW_HOST), and stops the server when the host ends.
set -e
cd "$(dirname "$0")/.."
PORT="${LICENSE_SERVER_PORT:-8787}"
dotnet build All.slnx -nologo -v q -clp:NoSummary >/dev/null
dotnet stubs/LicenseServer/bin/Debug/net10.0/LicenseServer.dll "$PORT" >/dev/null </dev/null &
SERVER=$!
trap 'kill $SERVER 2>/dev/null' EXIT
until (exec 3<>"/dev/tcp/127.0.0.1/$PORT") 2>/dev/null; do sleep 0.2; done
UNITY_WWW_HOST="127.0.0.1:$PORT" dotnet example/bin/Debug/net10.0/Example.dll
