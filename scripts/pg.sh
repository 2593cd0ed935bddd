# Sourced by start.sh and test.sh: a private PostgreSQL 15 on 127.0.0.1:$WX_PG_PORT, database
# welririx loaded from db/*.sql on creation. WX_DB_RESET=1 drops and reloads the database.
WX_PG_PORT=${WX_PG_PORT:-5433}
WX_PG_BIN=${WX_PG_BIN:-/usr/lib/postgresql/15/bin}
WX_PG_DATA=${WX_PG_DATA:-/tmp/welririx-pg-$WX_PG_PORT}
WX_ROOT=$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)
export WX_DB="Host=127.0.0.1;Port=$WX_PG_PORT;Username=welririx;Password=welririx;Database=welririx"

wx_as_pg() { if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi; }
wx_psql() { PGPASSWORD=welririx psql -X -q -h 127.0.0.1 -p "$WX_PG_PORT" -v ON_ERROR_STOP=1 "$@"; }

wx_pg_start() {
  if [ ! -s "$WX_PG_DATA/PG_VERSION" ]; then
    mkdir -p "$WX_PG_DATA" && [ "$(id -u)" = 0 ] && chown postgres:postgres "$WX_PG_DATA"
    chmod 700 "$WX_PG_DATA"
    wx_as_pg "$WX_PG_BIN/initdb" -D "$WX_PG_DATA" -U postgres -A trust -E UTF8 --locale=C >/dev/null || return 1
  fi
  local i
  for i in $(seq 30); do   # pg_ctl status alone is fooled by a not yet reaped (zombie) postmaster
    "$WX_PG_BIN/pg_isready" -q -h 127.0.0.1 -p "$WX_PG_PORT" && break
    wx_as_pg "$WX_PG_BIN/pg_ctl" -D "$WX_PG_DATA" status >/dev/null 2>&1 ||
      wx_as_pg "$WX_PG_BIN/pg_ctl" -D "$WX_PG_DATA" -l "$WX_PG_DATA/server.log" -w \
        -o "-h 127.0.0.1 -p $WX_PG_PORT -k $WX_PG_DATA" start >/dev/null || { tail "$WX_PG_DATA/server.log"; return 1; }
    sleep 1
  done
  local su="wx_psql -U postgres -d postgres"
  [ "$($su -tAc "SELECT 1 FROM pg_roles WHERE rolname='welririx'")" = 1 ] ||
    $su -c "CREATE ROLE welririx LOGIN PASSWORD 'welririx'" || return 1
  if [ "${WX_DB_RESET:-0}" = 1 ]; then $su -c "DROP DATABASE IF EXISTS welririx WITH (FORCE)" || return 1; fi
  if [ "$($su -tAc "SELECT 1 FROM pg_database WHERE datname='welririx'")" != 1 ]; then
    $su -c "CREATE DATABASE welririx OWNER welririx" || return 1
    local f
    for f in "$WX_ROOT"/db/*.sql; do
      [ -f "$f" ] || continue
      echo "pg.sh: loading ${f#$WX_ROOT/}"
      wx_psql -U welririx -d welririx -f "$f" || { echo "pg.sh: failed loading $f" >&2
        $su -c "DROP DATABASE welririx WITH (FORCE)"; return 1; }
    done
  fi
}
wx_pg_start
