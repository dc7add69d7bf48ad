#!/usr/bin/env bash
# The start with the server stand-in: starts stubs/Server in the background, waits for its ready line, runs the host
# against it (HIDDEN_SERVER; HIDDEN_CONFIG_PUBLIC_KEY, the key its configs are signed with) with the input given
# (a file, or standard input), then stops the server by its PID.
# Usage: host/start.sh [--data DIR] [--server-data DIR] [--port N] [--no-build] [--low-ram] [--network wifi|mobile|none] [INPUT_FILE]
#   --data DIR         the game's persistent data path (default .persistent under the project root)
#   --low-ram          passed to the host: the device reports low RAM
#   --network NAME     passed to the host: the device's connection from its first frame (wifi, mobile or none)
#   --server-data DIR  what the server keeps: accounts, buckets, received tracking (default .server-data)
#   --port N           the server's port (default 5080; 0 picks a free one)
# The server's request log is left in <server-data>/server.log.
# Example: printf 'wait 3\ntree\nquit\n' | host/start.sh --data /tmp/hidden
set -euo pipefail

root="$(cd "$(dirname "$0")/.." && pwd)"
data="$root/.persistent"
server_data="$root/.server-data"
port=5080
build=1
low_ram=""
network=""
input=""
while [ $# -gt 0 ]; do
	case "$1" in
		--data) data="$2"; shift 2 ;;
		--server-data) server_data="$2"; shift 2 ;;
		--port) port="$2"; shift 2 ;;
		--no-build) build=0; shift ;;
		--low-ram) low_ram="--low-ram"; shift ;;
		--network) network="--network $2"; shift 2 ;;
		*) input="$1"; shift ;;
	esac
done

if [ "$build" = 1 ]; then
	dotnet build "$root/stubs/Server" -v q -nologo -clp:NoSummary >&2
	dotnet build "$root/host" -v q -nologo -clp:NoSummary >&2
fi

mkdir -p "$server_data"
log="$server_data/server.log"
: > "$log"
dotnet run --project "$root/stubs/Server" --no-build -- --port "$port" --data "$server_data" > "$log" 2>&1 &
server=$!

stop_server() {
	local children
	children="$(ps -o pid= --ppid "$server" 2>/dev/null || true)"
	kill "$server" 2>/dev/null || true
	for child in $children; do
		kill "$child" 2>/dev/null || true
	done
	wait "$server" 2>/dev/null || true
}
trap stop_server EXIT

url=""
for _ in $(seq 1 600); do
	url="$(sed -n 's/.*ready on \(http[^ ]*\).*/\1/p' "$log" | head -n 1)"
	if [ -n "$url" ]; then
		break
	fi
	if ! kill -0 "$server" 2>/dev/null; then
		cat "$log" >&2
		echo "the server stand-in did not start" >&2
		exit 1
	fi
	sleep 0.1
done
if [ -z "$url" ]; then
	echo "the server stand-in did not report ready" >&2
	exit 1
fi
echo "server stand-in: $url (pid $server)" >&2
# The stand-in signs its configs with a key made for it alone; the game checks them with its public key.
export HIDDEN_CONFIG_PUBLIC_KEY="$(curl -sf "$url/_admin/config-public-key")"

status=0
if [ -n "$input" ]; then
	HIDDEN_SERVER="$url" dotnet run --project "$root/host" --no-build -- --data "$data" $low_ram $network "$input" || status=$?
else
	HIDDEN_SERVER="$url" dotnet run --project "$root/host" --no-build -- --data "$data" $low_ram $network || status=$?
fi
exit "$status"
