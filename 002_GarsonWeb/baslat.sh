#!/usr/bin/env bash
# Starts the waiters' web app: the SQL Server stand-in (stubs/SqlServer), Mono's ASP.NET FastCGI
# server and nginx in front of it, all on 127.0.0.1. Stops them all on Ctrl-C or when killed.
#   WEB_PORT  nginx port (8080)        DB_PORT  SQL Server stand-in port (14330: keep it as conn in Web.config names it)
#   VERI      database folder (.veri)  SITE     the site folder (002_GarsonWeb)
#   VT_BASLAT=0  use a SQL Server stand-in that is already running on DB_PORT
# Build first: dotnet build Pos.slnx
set -eu
kok=$(cd "$(dirname "$0")/.." && pwd)
WEB_PORT=${WEB_PORT:-8080}; DB_PORT=${DB_PORT:-14330}; VERI=${VERI:-$kok/.veri}
SITE=$(cd "${SITE:-$kok/002_GarsonWeb}" && pwd); VT_BASLAT=${VT_BASLAT:-1}
run=$(mktemp -d); mkdir -p "$run/tmp" "$VERI"
pids=()
dur() { for p in "${pids[@]}"; do kill "$p" 2>/dev/null || true; done; rm -rf "$run"; }
trap dur EXIT; trap 'exit 0' INT TERM

if [ "$VT_BASLAT" = 1 ]; then
  setsid dotnet "$kok/stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll" --port "$DB_PORT" --data "$VERI" \
    --scripts "$kok/001_Lib/sql" > "$run/sqlserver.log" 2>&1 & pids+=($!)
fi
fcgi=$((WEB_PORT + 1000))
TMPDIR="$run/tmp" MONO_IOMAP=all setsid fastcgi-mono-server4 /applications=/:"$SITE" \
  /socket=tcp:127.0.0.1:$fcgi > "$run/fastcgi.log" 2>&1 & pids+=($!)
cat > "$run/nginx.conf" <<CONF
daemon off;
pid $run/nginx.pid;
error_log $run/nginx-error.log;
events { worker_connections 64; }
http {
  access_log off;
  client_body_temp_path $run/tmp; fastcgi_temp_path $run/tmp; proxy_temp_path $run/tmp;
  uwsgi_temp_path $run/tmp; scgi_temp_path $run/tmp;
  server {
    listen 127.0.0.1:$WEB_PORT;
    root $SITE;
    location ~ ^/(bin|obj)/ { return 404; }
    location / { include /etc/nginx/fastcgi.conf; fastcgi_param PATH_INFO ""; fastcgi_pass 127.0.0.1:$fcgi; }
  }
}
CONF
setsid nginx -c "$run/nginx.conf" > "$run/nginx.log" 2>&1 & pids+=($!)
for i in $(seq 1 120); do
  [ "$(curl -s -o /dev/null -w '%{http_code}' "http://127.0.0.1:$WEB_PORT/")" = 200 ] && break
  sleep 1
done
echo "GarsonWeb: http://127.0.0.1:$WEB_PORT/"
wait
