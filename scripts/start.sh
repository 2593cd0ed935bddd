#!/usr/bin/env bash
# Builds, starts PostgreSQL (pg.sh), fastcgi-mono-server4 and nginx on 127.0.0.1; prints the URL.
# Running it again stops what the last run started first. Stop with scripts/stop.sh.
set -e
cd "$(dirname "$0")/.."
export WX_PORT=${WX_PORT:-8080} WX_FCGI_PORT=${WX_FCGI_PORT:-9000}
RUN=/tmp/welririx-run-$WX_PORT
WEB=$PWD/web

dotnet build Welririx.CDR.csproj -nologo -v q || { echo "start.sh: build failed" >&2; exit 1; }
source scripts/pg.sh || { echo "start.sh: PostgreSQL failed" >&2; exit 1; }
bash scripts/stop.sh >/dev/null 2>&1 || true
mkdir -p "$RUN"

export MONO_IOMAP=all WX_DB
nohup fastcgi-mono-server4 /applications=/:"$WEB"/ /socket=tcp:127.0.0.1:$WX_FCGI_PORT \
  /logfile="$RUN/fastcgi-mono.log" /loglevels=Standard </dev/null >"$RUN/fastcgi.out" 2>&1 &
echo $! >"$RUN/fastcgi.pid"
for i in $(seq 60); do (exec 3<>/dev/tcp/127.0.0.1/$WX_FCGI_PORT) 2>/dev/null && break; sleep 0.5; done
kill -0 "$(cat "$RUN/fastcgi.pid")" 2>/dev/null || { cat "$RUN/fastcgi.out"; echo "start.sh: fastcgi-mono-server4 died" >&2; exit 1; }

cat >"$RUN/nginx.conf" <<CONF
$([ "$(id -u)" = 0 ] && echo "user root;")
worker_processes 1;
daemon on;
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events { worker_connections 256; }
http {
  access_log $RUN/nginx-access.log;
  client_body_temp_path $RUN/client_temp;
  proxy_temp_path $RUN/proxy_temp;
  fastcgi_temp_path $RUN/fastcgi_temp;
  uwsgi_temp_path $RUN/uwsgi_temp;
  scgi_temp_path $RUN/scgi_temp;
  client_max_body_size 100m;
  server {
    listen 127.0.0.1:$WX_PORT;
    root $WEB;
    location / {
      fastcgi_pass 127.0.0.1:$WX_FCGI_PORT;
      fastcgi_index Default.aspx;
      fastcgi_read_timeout 600s;
      fastcgi_param QUERY_STRING \$query_string;
      fastcgi_param REQUEST_METHOD \$request_method;
      fastcgi_param CONTENT_TYPE \$content_type;
      fastcgi_param CONTENT_LENGTH \$content_length;
      fastcgi_param SCRIPT_NAME \$fastcgi_script_name;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
      fastcgi_param REQUEST_URI \$request_uri;
      fastcgi_param DOCUMENT_URI \$document_uri;
      fastcgi_param DOCUMENT_ROOT \$document_root;
      fastcgi_param SERVER_PROTOCOL \$server_protocol;
      fastcgi_param GATEWAY_INTERFACE CGI/1.1;
      fastcgi_param SERVER_SOFTWARE nginx;
      fastcgi_param REMOTE_ADDR \$remote_addr;
      fastcgi_param REMOTE_PORT \$remote_port;
      fastcgi_param SERVER_ADDR \$server_addr;
      fastcgi_param SERVER_PORT \$server_port;
      fastcgi_param SERVER_NAME \$server_name;
      fastcgi_param HTTP_HOST \$http_host;
    }
  }
}
CONF
nginx -c "$RUN/nginx.conf" -p "$RUN" -e "$RUN/nginx-error.log"
echo "logs: $RUN"
echo "http://127.0.0.1:$WX_PORT/Default.aspx"
