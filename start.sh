#!/usr/bin/env bash
# Builds and starts the game: the web stand-in (stubs/WebServer) serves stubs/web on 127.0.0.1:8780,
# http_proxy points the game alone at it, and the host program reads its commands from standard input.
set -e
cd "$(dirname "$0")"
dotnet build host/Host.csproj -c Release -v q -nologo >&2
dotnet build stubs/WebServer/WebServer.csproj -c Release -v q -nologo >&2
mono stubs/WebServer/bin/Release/net48/WebServer.exe 8780 stubs/web >&2 &
server=$!
trap 'kill $server' EXIT
sleep 1
http_proxy=http://127.0.0.1:8780 mono host/bin/Release/net48/Host.exe
