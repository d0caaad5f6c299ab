#!/usr/bin/env bash
# Starts the dictionary server stand-in and the app on the device stand-in, pointed at it; device commands go to standard input.
set -e
cd "$(dirname "$0")"
dotnet build IxvaLia.sln -v q -nologo >&2
port=${PORT:-8593}
dotnet stubs/DictionaryServer/bin/Debug/net10.0/DictionaryServer.dll $port >&2 &
trap "kill $! 2>/dev/null" EXIT
until (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null; do sleep 0.2; done
IXVALIA_API=http://127.0.0.1:$port/ dotnet stubs/AndroidHost/bin/Debug/net10.0/AndroidHost.dll
