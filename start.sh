#!/usr/bin/env bash
# Starts MariaDB (a new database the first time; DataAccess/sql/JalmeRia.sql adds what is missing), the SQL
# Server stand-in (stubs/SqlServer), fastcgi-mono-server4 and nginx, all in the background, state in run/.
# ./start.sh stop ends them.
set -e
cd "$(dirname "$0")"
ROOT=$PWD RUN=$PWD/run
mkdir -p "$RUN"
stop() { [ -f "$RUN/$1.pid" ] && kill "$(cat "$RUN/$1.pid")" 2>/dev/null; rm -f "$RUN/$1.pid"; }
if [ "$1" = stop ]; then
    nginx -p "$ROOT" -c nginx.conf -s stop 2>/dev/null || true
    for p in fastcgi stub mysqld; do stop $p; done
    exit 0
fi
if (echo > /dev/tcp/127.0.0.1/8080) 2>/dev/null; then
    dotnet build -v q -nologo JalmeRia > "$RUN/site-build.log"
    echo "JalmeRia (already running): http://127.0.0.1:8080/Login.aspx"
    exit 0
fi
wait_port() { for i in $(seq 60); do (echo > /dev/tcp/127.0.0.1/$1) 2>/dev/null && return 0; sleep 1; done; echo "port $1 did not open" >&2; exit 1; }

if [ ! -d "$RUN/db" ]; then
    mariadb-install-db --no-defaults --datadir="$RUN/db" --user=root --auth-root-authentication-method=socket > "$RUN/mysqld-install.log"
fi
mariadbd --no-defaults --datadir="$RUN/db" --socket="$RUN/mysqld.sock" --port=3307 --bind-address=127.0.0.1 \
    --user=root --pid-file="$RUN/mysqld.pid" > "$RUN/mysqld.log" 2>&1 &
wait_port 3307
mariadb --socket="$RUN/mysqld.sock" -uroot < DataAccess/sql/JalmeRia.sql

dotnet build -c Release -v q -nologo stubs/SqlServer > "$RUN/stub-build.log"
TDS_PORT=14330 MARIADB_HOST=127.0.0.1 MARIADB_PORT=3307 nohup dotnet stubs/SqlServer/bin/Release/net10.0/SqlServer.dll > "$RUN/stub.log" 2>&1 &
echo $! > "$RUN/stub.pid"
wait_port 14330

dotnet build -v q -nologo JalmeRia > "$RUN/site-build.log"
MONO_IOMAP=all nohup fastcgi-mono-server4 /applications=/:"$ROOT/JalmeRia" /socket=tcp:127.0.0.1:9000 > "$RUN/fastcgi.log" 2>&1 &
echo $! > "$RUN/fastcgi.pid"
wait_port 9000
nginx -p "$ROOT" -c nginx.conf
echo "JalmeRia: http://127.0.0.1:8080/Login.aspx"
