#!/usr/bin/env bash
# Runs a command from the project's root with Azurite listening on 127.0.0.1 (blob 10000,
# queue 10001, table 10002). When none is running it installs Azurite from package.json if
# needed, starts it with its data in .azurite/, and stops it when the command ends.
set -euo pipefail
cd "$(dirname "$0")"

listening() { (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null; }

if ! listening 10000; then
    [ -x node_modules/.bin/azurite ] || npm ci --no-audit --no-fund
    node_modules/.bin/azurite --silent --location .azurite --blobHost 127.0.0.1 --queueHost 127.0.0.1 --tableHost 127.0.0.1 > .azurite.log 2>&1 &
    azurite=$!
    trap 'kill "$azurite" 2>/dev/null; wait "$azurite" 2>/dev/null || true' EXIT
    for _ in $(seq 1 120); do
        listening 10000 && listening 10001 && listening 10002 && break
        sleep 0.5
    done
fi
"$@"
