#!/usr/bin/env bash
# Serves one ASP.NET site folder on 127.0.0.1:PORT in the foreground: Debian's
# mono-fastcgi-server4 behind nginx-light, talking over a unix socket. Ctrl-C stops both.
# Usage: bash serve.sh SITE_FOLDER [PORT]
set -eu
site=$(cd "${1:?usage: serve.sh SITE_FOLDER [PORT]}" && pwd)
port=${2:-8080}
run=$(mktemp -d)
cat > "$run/nginx.conf" <<CONF
daemon off;
user root;
pid $run/nginx.pid;
error_log $run/error.log;
events {}
http {
  access_log off;
  client_body_temp_path $run/body;
  fastcgi_temp_path $run/fastcgi;
  proxy_temp_path $run/proxy;
  uwsgi_temp_path $run/uwsgi;
  scgi_temp_path $run/scgi;
  server {
    listen 127.0.0.1:$port;
    root $site;
    index Default.aspx;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_pass unix:$run/fcgi.sock;
    }
  }
}
CONF
export MONO_IOMAP=all
fastcgi-mono-server4 /applications=/:"$site" /socket=unix:"$run/fcgi.sock" /printlog=false &
trap 'kill $(jobs -p) 2>/dev/null; wait; rm -rf "$run"' EXIT INT TERM
nginx -c "$run/nginx.conf" -p "$run" &
echo "Serving $site on http://127.0.0.1:$port/"
wait -n
