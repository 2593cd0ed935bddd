#!/usr/bin/env bash
# Stops the fastcgi-mono-server4 and nginx that scripts/start.sh started (PostgreSQL keeps running).
RUN=/tmp/welririx-run-${WX_PORT:-8080}
for p in nginx fastcgi; do
  pid=$(cat "$RUN/$p.pid" 2>/dev/null) || continue
  grep -q "$p" "/proc/$pid/cmdline" 2>/dev/null || { rm -f "$RUN/$p.pid"; continue; }
  kill "$pid" 2>/dev/null && for i in $(seq 50); do kill -0 "$pid" 2>/dev/null || break; sleep 0.1; done
  kill -9 "$pid" 2>/dev/null; rm -f "$RUN/$p.pid"
done
true
