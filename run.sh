#!/usr/bin/env bash
# Starts LordeNix (arguments are passed on, e.g. -e file1 file2) with what it needs from stubs/:
# a HOME of its own holding the test certificates (made on first use), a local TSA stand-in on
# 127.0.0.1:3161 (LORDENIX_TSA_PORT), the update-service stand-in when LORDENIX_UPDATE_VERSION and
# LORDENIX_UPDATE_FILE are set, and Xvfb when there is no display.
cd "$(dirname "$0")"
export HOME=${LORDENIX_HOME:-$PWD/.home} MONO_IOMAP=all
mkdir -p "$HOME"
bash stubs/make-certs.sh "$HOME" || exit 1
standins=stubs/StandIns/bin/Debug/net48/StandIns.exe
mono "$standins" tsa "${LORDENIX_TSA_PORT:-3161}" >/dev/null 2>&1 &
pids=$!
if [ -n "${LORDENIX_UPDATE_VERSION:-}" ]; then
  port=${LORDENIX_UPDATE_PORT:-8089}
  mono "$standins" update "$port" "$LORDENIX_UPDATE_VERSION" "$LORDENIX_UPDATE_FILE" >/dev/null 2>&1 &
  pids="$pids $!"
  export LORDENIX_UPDATE_URL=${LORDENIX_UPDATE_URL:-http://127.0.0.1:$port/SPS.Update.Services/UpdateService/}
fi
trap 'kill $pids 2>/dev/null' EXIT
if [ -z "${DISPLAY:-}" ]; then xvfb-run -a mono src/bin/Debug/net48/LordeNix.exe "$@"; else mono src/bin/Debug/net48/LordeNix.exe "$@"; fi
