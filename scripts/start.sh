#!/bin/bash
# Installs what is missing, then serves http://127.0.0.1:8080/Return_medicine.aspx until Ctrl-C: the SQL Server
# stand-in of stubs/ on a SQLite database, fastcgi-mono-server4 and nginx. DB names the database file
# (default src/App_Data/medicine.db); a new one is made from schema.sql and sample.sql.
set -e
cd "$(dirname "$0")/.."
scripts/install.sh
DB=${DB:-src/App_Data/medicine.db}
mkdir -p run
mcs -r:Mono.Data.Sqlite -r:System.Data stubs/TdsServer.cs -out:run/TdsServer.exe
[ -f "$DB" ] || cat src/App_Data/schema.sql src/App_Data/sample.sql | sqlite3 "$DB"
port=$(grep -o 'Data Source=127.0.0.1,[0-9]*' src/web.config | cut -d, -f2)
trap 'kill $(jobs -p) 2> /dev/null' EXIT
mono run/TdsServer.exe $port "$DB" &
fastcgi-mono-server4 /applications=/:$PWD/src/ /socket=tcp:127.0.0.1:9000 &
nginx -p "$PWD/" -c conf/nginx.conf -e stderr
