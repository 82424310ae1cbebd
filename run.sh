#!/usr/bin/env bash
# Starts the member sites on http://127.0.0.1:PORT (default 8080): Debian's fastcgi-mono-server4 runs
# the web root (default ./site, built by `dotnet build`) behind nginx, in place of IIS. A web root with
# no App_Data/site.db gets one from db/schema.sql and db/demo.sql. Stays in the foreground; Ctrl-C or
# a TERM stops both servers.
#   ./run.sh [port] [web root]
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
port=${1:-8080}
root=$(cd "${2:-$here/site}" && pwd)
run=${TMPDIR:-/tmp}/member-sites-$port
mkdir -p "$run" "$root/App_Data"

if [ ! -f "$root/App_Data/site.db" ]; then
  cat "$here/db/schema.sql" "$here/db/demo.sql" | sqlite3 "$root/App_Data/site.db"
fi

cat > "$run/nginx.conf" <<CONF
user $(id -un);
worker_processes 1;
daemon off;
pid $run/nginx.pid;
error_log $run/error.log;
events { worker_connections 64; }
http {
  include /etc/nginx/mime.types;
  access_log off;
  client_body_temp_path $run/body;
  fastcgi_temp_path $run/fastcgi;
  proxy_temp_path $run/proxy;
  uwsgi_temp_path $run/uwsgi;
  scgi_temp_path $run/scgi;
  server {
    listen 127.0.0.1:$port default_server;
    server_name _;
    root $root;
    index index.aspx;
    location ~ \.aspx$ {
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_param SCRIPT_NAME \$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
      fastcgi_param QUERY_STRING \$query_string;
      fastcgi_param REQUEST_METHOD \$request_method;
      fastcgi_param REQUEST_URI \$request_uri;
      fastcgi_param CONTENT_TYPE \$content_type;
      fastcgi_param CONTENT_LENGTH \$content_length;
      fastcgi_param DOCUMENT_ROOT \$document_root;
      fastcgi_param SERVER_PROTOCOL \$server_protocol;
      fastcgi_param REMOTE_ADDR \$remote_addr;
      fastcgi_param REMOTE_PORT \$remote_port;
      fastcgi_param SERVER_ADDR \$server_addr;
      fastcgi_param SERVER_PORT \$server_port;
      # The member is found by host name: the Host header's, not nginx's server_name.
      fastcgi_param SERVER_NAME \$host;
      fastcgi_pass unix:$run/fastcgi.sock;
    }
    location ~ ^/(bin|App_Data)/ { deny all; }
  }
}
CONF

rm -f "$run/fastcgi.sock"
fastcgi-mono-server4 --applications=/:"$root" --socket=unix:"$run/fastcgi.sock" \
  --logfile="$run/mono.log" --loglevels=Standard &
mono=$!
nginx -c "$run/nginx.conf" &
web=$!
trap 'kill $web $mono 2>/dev/null; wait 2>/dev/null' EXIT INT TERM
echo "Serving $root on http://127.0.0.1:$port/ (demo member: http://demo.localhost:$port/)"
wait -n $web $mono
