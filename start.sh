#!/usr/bin/env bash
# Starts the program under Xvfb with the stand-ins it talks to on this machine: the Google API
# stand-in, the Nuage storage behind the Nextcloud gateway, the licence server (which always
# refuses) and a local MQTT broker. All listen on
# loopback and are stopped when the program exits.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build SELSAVIA.slnx -v q -nologo
pids=()
trap 'kill "${pids[@]}" 2>/dev/null || true' EXIT

export GOOGLE_STUB_PORT=${GOOGLE_STUB_PORT:-5081}
export GOOGLE_API_BASE=${GOOGLE_API_BASE:-http://127.0.0.1:$GOOGLE_STUB_PORT}
export BROWSER=${BROWSER:-$PWD/stubs/GoogleApi/browser.sh}
dotnet stubs/GoogleApi/bin/Debug/net10.0/GoogleApi.dll & pids+=($!)

export NUAGE_STORAGE_URL=${NUAGE_STORAGE_URL:-http://127.0.0.1:27381}
export NUAGE_STORAGE_LOGIN=${NUAGE_STORAGE_LOGIN:-nuage} NUAGE_STORAGE_PASSWORD=${NUAGE_STORAGE_PASSWORD:-nuage}
dotnet stubs/NuageStorage/bin/Debug/net10.0/NuageStorage.dll "${TMPDIR:-/tmp}/nuage-storage" 27381 \
  "$NUAGE_STORAGE_LOGIN" "$NUAGE_STORAGE_PASSWORD" & pids+=($!)

export LICENSE_STUB_PORT=${LICENSE_STUB_PORT:-5091}
dotnet stubs/LicenseServer/bin/Debug/net10.0/LicenseServer.dll & pids+=($!)

if command -v mosquitto >/dev/null 2>&1 || [ -x /usr/sbin/mosquitto ]; then
  conf=$(mktemp); printf 'listener %s 127.0.0.1\nallow_anonymous true\n' "${MQTT_PORT:-1883}" > "$conf"
  PATH=$PATH:/usr/sbin mosquitto -c "$conf" & pids+=($!)
fi

xvfb-run -a -s "-screen 0 1280x800x24" dotnet BRADENOR/bin/Debug/net10.0/SELSAVIA-UI.dll "$@"
