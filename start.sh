#!/usr/bin/env bash
# Starts the content server stand-in and the game, with http_proxy pointing at the server and the game's
# data in .data/; commands come on standard input. `./start.sh offline` leaves the server stopped.
set -eu
cd "$(dirname "$0")"
for project in example stubs/ContentServer; do
  out=$(dotnet build $project -v q -nologo) || { echo "$out"; exit 1; }
done
port=${CONTENT_SERVER_PORT:-8085}
if [ "${1:-}" != offline ]; then
  dotnet stubs/ContentServer/bin/Debug/net10.0/ContentServer.dll stubs/content "$port" </dev/null &
  trap 'kill $!' EXIT
  until (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; do sleep 0.1; done
fi
http_proxy=http://127.0.0.1:$port PERSISTENT_DATA_PATH=${PERSISTENT_DATA_PATH:-$PWD/.data} \
  dotnet example/bin/Debug/net10.0/Example.dll
