#!/usr/bin/env bash
# Starts the portal stand-in on 127.0.0.1 and the app in the host stand-in (commands on stdin).
set -euo pipefail
cd "$(dirname "$0")"
port="${PORTAL_PORT:-5080}"
dotnet build stubs/Portal/Portal.csproj -nologo -v q >/dev/null
dotnet build stubs/Host/Host.csproj -nologo -v q >/dev/null
dotnet stubs/Portal/bin/Debug/net10.0/selmeRex.Stubs.Portal.dll --urls "http://127.0.0.1:$port" >/tmp/selmeRex-portal.log 2>&1 &
portal=$!
trap 'kill $portal 2>/dev/null' EXIT
for _ in $(seq 1 100); do (echo > "/dev/tcp/127.0.0.1/$port") 2>/dev/null && break; sleep 0.2; done
SELMEREX_API_URL="http://127.0.0.1:$port/portal5/" dotnet stubs/Host/bin/Debug/net10.0/Host.dll
