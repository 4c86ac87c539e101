#!/usr/bin/env bash
# The start on this machine: builds if needed, starts the channel-manager stand-in on
# 127.0.0.1:8099, runs HotelIfc.exe once from run/ with stubs/spider.config beside it and the PMS
# stand-in copied to run/PMS (paths made absolute: Mono maps backslashes only in absolute paths),
# then stops the stand-in. Run it from anywhere; it writes only under run/.
set -u
cd "$(dirname "$0")/.."
dotnet build -nologo -v q >/dev/null || { echo "build failed: run dotnet build" >&2; exit 1; }
mkdir -p run
cp -r Ifc/bin/Debug/net48/. run/
if [ ! -d run/PMS ]; then
  cp -r stubs/PMS run/PMS
  sed -i "s#^Default=.*#Default=$PWD/run/PMS#" run/PMS/CONFIG.FPW
fi
sed -e "s#^localPath=#localPath=$PWD/#" -e "s#^itfcPath=#itfcPath=$PWD/#" stubs/spider.config > run/spider.config
mono stubs/ChannelManager/bin/Debug/net48/ChannelManager.exe 8099 &
manager=$!
trap 'kill $manager 2>/dev/null' EXIT
for i in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/8099) 2>/dev/null && break; sleep 0.2; done
MONO_IOMAP=all mono run/HotelIfc.exe
