#!/bin/bash
# Installs what is missing, starts the site as scripts/start.sh does on a fresh database, and runs the tests.
set -e
cd "$(dirname "$0")/.."
scripts/install.sh
mkdir -p run
export DB=$PWD/run/test.db
rm -f "$DB"
setsid scripts/start.sh > run/start.log 2>&1 &
site=$!
trap 'kill -- -$site 2> /dev/null' EXIT
for port in 1433 9000 8080; do
    for i in $(seq 120); do
        (exec 3<> /dev/tcp/127.0.0.1/$port) 2> /dev/null && break
        kill -0 $site 2> /dev/null || { cat run/start.log; exit 1; }
        sleep 1
    done
done
dotnet test tests
