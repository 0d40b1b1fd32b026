#!/usr/bin/env bash
# Starts the back office on loopback: PostgreSQL (own data folder, the db/ files loaded into a new database),
# the SQL Server stand-in on 127.0.0.1:1433, fastcgi-mono-server4 serving src/ as /, and nginx on 127.0.0.1:8080.
# Ctrl-C (or SIGTERM) stops them all. Run build.sh first.
set -eu
ROOT=$(cd "$(dirname "$0")" && pwd)
RUN="$ROOT/.run"
PGBIN=/usr/lib/postgresql/15/bin
PGPORT=5433
mkdir -p "$RUN" /tmp/backoffice-sql
chmod 777 /tmp/backoffice-sql
pids=()
stop() {
  trap - INT TERM EXIT
  for p in "${pids[@]}"; do kill "$p" 2>/dev/null || true; done
  su postgres -s /bin/sh -c "$PGBIN/pg_ctl -D '$RUN/pgdata' -m fast stop" >/dev/null 2>&1 || true
  wait 2>/dev/null || true
}
trap stop INT TERM EXIT

new=0
if [ ! -f "$RUN/pgdata/loaded" ]; then
  rm -rf "$RUN/pgdata"; mkdir -p "$RUN/pgdata" && chown postgres "$RUN/pgdata"
  su postgres -s /bin/sh -c "$PGBIN/initdb -D '$RUN/pgdata' --auth-local=trust --auth-host=scram-sha-256 -U postgres" >/dev/null
  new=1
fi
su postgres -s /bin/sh -c "$PGBIN/pg_ctl -D '$RUN/pgdata' -l '$RUN/pgdata/log' -w -o \"-p $PGPORT -k /tmp -c listen_addresses=127.0.0.1\" start" >/dev/null
if [ "$new" = 1 ]; then
  psql() { command psql -h /tmp -p $PGPORT -U postgres -v ON_ERROR_STOP=1 -q "$@"; }
  psql -c "create role crm login password 'crm'" -c "grant pg_read_server_files to crm" -c "create database backoffice owner crm"
  psql -d backoffice -c "grant execute on function pg_read_file(text) to crm"
  for f in "$ROOT/stubs/SqlServer/tsql.sql" "$ROOT"/db/*.sql; do
    psql -d backoffice -c "set role crm" -f "$f" >/dev/null
  done
  touch "$RUN/pgdata/loaded"
fi

"$ROOT/stubs/SqlServer/bin/SqlServer" 1433 127.0.0.1 $PGPORT > "$RUN/sqlserver.log" 2>&1 &
pids+=($!)

mkdir -p "$RUN/work" "$ROOT/src/ExportFiles/Upload" "$ROOT/src/Documents"
(cd "$RUN/work" && exec fastcgi-mono-server4 --applications=/:"$ROOT/src" --socket=tcp:127.0.0.1:9000 --printlog) > "$RUN/mono.log" 2>&1 &
pids+=($!)

cat > "$RUN/nginx.conf" <<NGINX
daemon off;
pid $RUN/nginx.pid;
error_log $RUN/nginx.log;
events {}
http {
  access_log off;
  client_body_temp_path $RUN/nginx-body;
  client_max_body_size 20m;
  server {
    listen 127.0.0.1:8080;
    root $ROOT/src;
    location / {
      fastcgi_pass 127.0.0.1:9000;
      include /etc/nginx/fastcgi_params;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
      fastcgi_read_timeout 300;
    }
  }
}
NGINX
nginx -c "$RUN/nginx.conf" &
pids+=($!)
echo "Serving http://127.0.0.1:8080/SignIn.aspx (Ctrl-C stops)"
wait
