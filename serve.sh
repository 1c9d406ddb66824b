#!/usr/bin/env bash
# Serves the site on 127.0.0.1 under fastcgi-mono-server4 behind nginx, with the licensing
# stand-in (stubs/licensing) as a second application at /licensing.
#   bash serve.sh [port] [site folder] [run folder]    start (defaults: 8080, ./site, /tmp/tcmsv2-run)
#   bash serve.sh stop [run folder]                    stop
# Without a site folder it also makes the sample data folder /tmp/tcmsv2-data/ from stubs/tcmsdata.
set -eu
here=$(cd "$(dirname "$0")" && pwd)
if [ "${1:-}" = stop ]; then
  run=${2:-/tmp/tcmsv2-run}
  [ -f "$run/nginx.pid" ] && kill "$(cat "$run/nginx.pid")" 2>/dev/null || true
  [ -f "$run/mono.pid" ] && kill "$(cat "$run/mono.pid")" 2>/dev/null || true
  exit 0
fi
port=${1:-8080}
run=${3:-/tmp/tcmsv2-run}
if [ -z "${2:-}" ]; then
  rm -rf /tmp/tcmsv2-data && mkdir -p /tmp/tcmsv2-data
  sqlite3 /tmp/tcmsv2-data/tables.db < "$here/stubs/tcmsdata/tables.sql"
  cp "$here/stubs/tcmsdata/ft.exe" /tmp/tcmsv2-data/
fi
site=$(cd "${2:-$here/site}" && pwd)
mkdir -p "$run"
rm -f "$run/fcgi.sock"

# MONO_IOMAP=all: the code writes paths and redirects with backslashes
MONO_IOMAP=all LD_LIBRARY_PATH="$site/bin" nohup fastcgi-mono-server4 \
  --applications="/:$site,/licensing:$here/stubs/licensing" \
  --socket=unix --filename="$run/fcgi.sock" >"$run/mono.log" 2>&1 &
echo $! >"$run/mono.pid"
for i in $(seq 1 100); do [ -S "$run/fcgi.sock" ] && break; sleep 0.2; done
chmod 666 "$run/fcgi.sock"

cat >"$run/nginx.conf" <<CONF
pid $run/nginx.pid;
error_log $run/nginx-error.log;
events { }
http {
    access_log off;
    client_body_temp_path $run/body;
    fastcgi_temp_path $run/fastcgi;
    server {
        listen 127.0.0.1:$port;
        location / {
            root $site;
            index Default.aspx;
            fastcgi_index Default.aspx;
            fastcgi_pass unix:$run/fcgi.sock;
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        }
    }
}
CONF
nginx -c "$run/nginx.conf"
echo "serving $site on http://127.0.0.1:$port/"
