#!/bin/bash
# Installs with apt-get what the site, its SQL Server stand-in and the tests need, where it is missing.
set -e
need=""
for p in mono-fastcgi-server4 mono-mcs libmono-sqlite4.0-cil nginx-light sqlite3; do
    dpkg -s $p > /dev/null 2>&1 || need="$need $p"
done
if [ -n "$need" ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y --no-install-recommends $need
fi
