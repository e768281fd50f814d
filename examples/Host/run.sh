#!/usr/bin/env bash
# Starts stubs/VkApi on 127.0.0.1:PORT (VKAPI_PORT, default 5177), runs examples/Host against it with the
# steps given as arguments, then stops the server. Usage: examples/Host/run.sh STEP...
set -euo pipefail
cd "$(dirname "$0")/../.."
port="${VKAPI_PORT:-5177}"
log="$(mktemp)"
server=
trap 'if [ -n "$server" ]; then kill "$server" 2>/dev/null; fi; rm -f "$log"' EXIT
for project in stubs/VkApi examples/Host; do
	dotnet build -v q --nologo "$project" >"$log" || { cat "$log" >&2; exit 1; }
done
dotnet run --no-build --project stubs/VkApi -- "$port" >"$log" 2>&1 &
server=$!
for _ in $(seq 100); do grep -q listening "$log" && break; sleep 0.1; done
grep -q listening "$log" || { cat "$log" >&2; exit 1; }
UNITY_URL_MAP="https://api.vk.com=http://127.0.0.1:$port;https://oauth.vk.com=http://127.0.0.1:$port" \
	dotnet run --no-build --project examples/Host -- "$@"
