#!/usr/bin/env bash
# Builds, loads the database afresh and serves the site (src/server) with fastcgi-mono-server4 behind nginx
# on 127.0.0.1:$PORT (8080 by default). Prints the entry URL; Ctrl-C stops what it started.
set -euo pipefail
root=$(cd "$(dirname "$0")" && pwd)
port=${PORT:-8080}
fcgi_port=${FCGI_PORT:-$((port + 1000))}
run=$(mktemp -d)
pids=()
stop() { for p in "${pids[@]}"; do kill "$p" 2>/dev/null || true; done; wait 2>/dev/null || true; rm -rf "$run"; }
trap stop EXIT
trap 'exit 0' INT TERM

dotnet build "$root/src/Welririx.Billing.csproj" -nologo -v q
pg_lsclusters -h | grep -q online || pg_ctlcluster 15 main start
bash "$root/db/setup.sh"

mkdir -p "$run/tmp"
cat > "$run/nginx.conf" <<CONF
worker_processes 1;
daemon off;
pid $run/nginx.pid;
error_log $run/nginx-error.log;
events { worker_connections 64; }
http {
  access_log off;
  client_body_temp_path $run/tmp/body;
  fastcgi_temp_path $run/tmp/fastcgi;
  proxy_temp_path $run/tmp/proxy;
  uwsgi_temp_path $run/tmp/uwsgi;
  scgi_temp_path $run/tmp/scgi;
  server {
    listen 127.0.0.1:$port;
    root $root/src/server;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_pass 127.0.0.1:$fcgi_port;
    }
  }
}
CONF
MONO_IOMAP=all fastcgi-mono-server4 /applications=/:"$root/src/server" /socket=tcp:127.0.0.1:$fcgi_port > "$run/fastcgi.log" 2>&1 &
pids+=($!)
nginx -c "$run/nginx.conf" &
pids+=($!)
echo "Create Address Services: http://127.0.0.1:$port/Welririx.axd"
wait
