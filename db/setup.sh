#!/usr/bin/env bash
# Creates the role and database named by the site's settings (src/server/Web.config) when missing,
# then loads db/schema.sql and db/seed.sql afresh. Run as root or as the postgres user; repeatable.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
conn=$(grep -o 'connectionString="[^"]*"' "$here/../src/server/Web.config" | head -1 | sed 's/connectionString="//; s/"$//')
setting() { printf '%s' "$conn" | tr ';' '\n' | sed -n "s/^$1=//Ip" | head -1; }
db=$(setting Database); user=$(setting Username); password=$(setting Password)
export PGPORT=$(setting Port)
aspg() { if [ "$(id -un)" = postgres ]; then "$@"; else runuser -u postgres -- "$@"; fi; }
aspg psql -v ON_ERROR_STOP=1 -qtA -d postgres <<SQL
SELECT 'CREATE ROLE "$user" LOGIN PASSWORD ''$password''' WHERE NOT EXISTS (SELECT FROM pg_roles WHERE rolname = '$user') \gexec
SELECT 'CREATE DATABASE "$db" OWNER "$user"' WHERE NOT EXISTS (SELECT FROM pg_database WHERE datname = '$db') \gexec
SQL
PGOPTIONS='-c client_min_messages=warning' PGPASSWORD=$password psql -v ON_ERROR_STOP=1 -q -h 127.0.0.1 -U "$user" -d "$db" -f "$here/schema.sql" -f "$here/seed.sql"
PGPASSWORD=$password psql -v ON_ERROR_STOP=1 -qtA -h 127.0.0.1 -U "$user" -d "$db" -c "SELECT 'database $db ready: ' || count(*) || ' addresses' FROM property.address"
