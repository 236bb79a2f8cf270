#!/usr/bin/env bash
# Builds the module and the example site, then serves the site with Debian's fastcgi-mono-server4
# behind nginx on 127.0.0.1:$POLLS_PORT (8080 by default). Ctrl-C stops both.
#   --no-build    serve what the site's bin already holds
#   POLLS_SITE    the site folder to serve (this folder by default)
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
site=${POLLS_SITE:-$here}
port=${POLLS_PORT:-8080}
if [ "${1:-}" != "--no-build" ]; then
  dotnet build "$here/ExampleSite.csproj" -nologo -v quiet
  [ "$site" = "$here" ] || cp "$here"/bin/*.dll "$site/bin/"
fi
mkdir -p "$site/App_Data"
run=$(mktemp -d)
cat > "$run/nginx.conf" <<CONF
worker_processes 1;
daemon off;
user root;
pid $run/nginx.pid;
error_log $run/nginx-error.log;
events { worker_connections 64; }
http {
  access_log off;
  client_body_temp_path $run/body;
  fastcgi_temp_path $run/fastcgi;
  proxy_temp_path $run/proxy;
  uwsgi_temp_path $run/uwsgi;
  scgi_temp_path $run/scgi;
  include /etc/nginx/mime.types;
  server {
    listen 127.0.0.1:$port;
    root $site;
    index Default.aspx;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_index Default.aspx;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
      fastcgi_pass unix:$run/fastcgi.sock;
    }
  }
}
CONF
export MONO_IOMAP=all
fastcgi-mono-server4 --applications=/:"$site" --socket=unix:"$run/fastcgi.sock" --logfile="$run/fastcgi.log" --printlog > "$run/fastcgi.out" 2>&1 &
fastcgi=$!
nginx -c "$run/nginx.conf" &
web=$!
trap 'kill $web $fastcgi 2>/dev/null; wait 2>/dev/null; rm -rf "$run"' EXIT INT TERM
echo "Serving $site at http://127.0.0.1:$port/"
wait
