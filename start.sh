#!/usr/bin/env bash
# Serves src/ on http://127.0.0.1:${PORT:-8080}/ : nginx passes every request with FastCGI
# to Mono's fastcgi-mono-server4 on 127.0.0.1:PORT+1. data/ is under the current folder.
set -e
root=$(cd "$(dirname "$0")" && pwd)
port=${PORT:-8080}
dotnet build "$root/src"
tmp=$(mktemp -d)
chmod 755 "$tmp"
trap 'kill $pids 2>/dev/null; rm -rf "$tmp"; exit' EXIT INT TERM
cat > "$tmp/nginx.conf" <<CONF
daemon off;
pid $tmp/nginx.pid;
events {}
http {
	access_log off;
	client_body_temp_path $tmp/body;
	fastcgi_temp_path $tmp/fastcgi;
	proxy_temp_path $tmp/proxy;
	scgi_temp_path $tmp/scgi;
	uwsgi_temp_path $tmp/uwsgi;
	server {
		listen 127.0.0.1:$port;
		root $root/src;
		location / {
			include /etc/nginx/fastcgi_params;
			fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
			fastcgi_param PATH_INFO "";
			fastcgi_pass 127.0.0.1:$((port + 1));
		}
	}
}
CONF
MONO_IOMAP=all fastcgi-mono-server4 --applications=/:"$root/src" --socket=tcp:127.0.0.1:$((port + 1)) &
pids=$!
nginx -p "$tmp" -c "$tmp/nginx.conf" -e stderr &
pids="$pids $!"
wait
