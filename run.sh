#!/usr/bin/env bash
# Starts Sicom: builds it, starts the WSRalbedex server stand-in in the background on localhost,
# waits until it answers, runs the app on the Android device stand-in (commands on standard
# input, see README.md), and stops the server when the device ends.
set -euo pipefail
cd "$(dirname "$0")"
port="${WSRALBEDEX_PORT:-5080}"
log="${TMPDIR:-/tmp}/wsralbedex-$port.log"
dotnet build ElnoZa.sln -nologo -v q > "$log" 2>&1 || { cat "$log"; exit 1; }
dotnet stubs/WSRalbedex/bin/Debug/net10.0/WSRalbedex.dll --urls "http://127.0.0.1:$port" > "$log" 2>&1 &
server=$!
trap 'kill "$server" 2> /dev/null || true' EXIT
for _ in $(seq 150); do
  if (exec 3<> "/dev/tcp/127.0.0.1/$port") 2> /dev/null; then break; fi
  kill -0 "$server" 2> /dev/null || { cat "$log"; exit 1; }
  sleep 0.2
done
export WSRALBEDEX_URL="http://127.0.0.1:$port/WSPedidos.asmx"
mono src/bin/Debug/net48/Android.exe src/bin/Debug/net48/ElnoZa.dll
