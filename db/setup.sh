#!/usr/bin/env bash
# Sets up the PostgreSQL database that stands in for SQL Server.
#
#   db/setup.sh [database]      (run as root; database defaults to contabilidad)
#
# Idempotent: starts the machine's PostgreSQL 15 (installing it first only where
# pg_ctlcluster is missing), creates the role contabilidad (password contabilidad)
# and the database if missing, sets the database's search_path to dbo, public,
# drops schema dbo and loads db/schema.sql again as the role, so the objects are
# owned by it. Every run leaves the tables empty.
#
# The code connects with
#   Host=localhost;Database=<database>;Username=contabilidad;Password=contabilidad
set -euo pipefail

DB="${1:-contabilidad}"
ROLE=contabilidad
PASSWORD=contabilidad
HERE="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"

# psql as the postgres superuser, over the local socket (peer authentication).
as_postgres() {
    (cd / && PGOPTIONS='-c client_min_messages=warning' \
        runuser -u postgres -- psql -X -q -v ON_ERROR_STOP=1 "$@")
}

# psql as the role, over TCP with a password, as the code connects.
as_role() {
    PGPASSWORD="$PASSWORD" PGOPTIONS='-c client_min_messages=warning' \
        psql -X -q -v ON_ERROR_STOP=1 -h localhost -U "$ROLE" "$@"
}

# 1. PostgreSQL installed and running.
if ! command -v pg_ctlcluster >/dev/null 2>&1; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y postgresql
fi

status="$(pg_lsclusters -h | awk '$1 == "15" && $2 == "main" { print $4 }')"
case "$status" in
    online*) ;;
    *) pg_ctlcluster 15 main start ;;
esac

for _ in $(seq 1 30); do
    pg_isready -q -h localhost && break
    sleep 1
done
pg_isready -q -h localhost

# 2. Role and database.
as_postgres -d postgres -v role="$ROLE" -v password="$PASSWORD" -v db="$DB" <<'SQL'
SELECT format('CREATE ROLE %I LOGIN', :'role')
 WHERE NOT EXISTS (SELECT 1 FROM pg_roles WHERE rolname = :'role') \gexec
ALTER ROLE :"role" LOGIN PASSWORD :'password';
SELECT format('CREATE DATABASE %I OWNER %I', :'db', :'role')
 WHERE NOT EXISTS (SELECT 1 FROM pg_database WHERE datname = :'db') \gexec
ALTER DATABASE :"db" OWNER TO :"role";
ALTER DATABASE :"db" SET search_path = dbo, public;
SQL

# 3. Fresh schema dbo, loaded as the role.
as_postgres -d "$DB" -c 'DROP SCHEMA IF EXISTS dbo CASCADE'
as_role -d "$DB" --single-transaction -f "$HERE/schema.sql"

# 4. SQL Server converts varchar to the column's type when it stores a value; PostgreSQL
#    does so only for an untyped value. A value passed as a parameter inside a derived
#    table (INSERT ... SELECT A.x FROM (SELECT @p AS x ...) A, as the GuardarDesde*
#    snapshots and TDetalleInterfazAuxiliares.GuardarMasivo build them) reaches the
#    INSERT as text. These assignment casts let it be stored as SQL Server would.
#    Casts between built-in types need a superuser; they belong to the database, not to
#    schema dbo, so they are created once and kept.
as_postgres -d "$DB" <<'SQL'
DO $$
DECLARE
    destino regtype;
BEGIN
    FOREACH destino IN ARRAY ARRAY['date', 'timestamp', 'smallint', 'integer', 'bigint',
                                   'numeric', 'double precision', 'boolean']::regtype[]
    LOOP
        IF NOT EXISTS (SELECT 1 FROM pg_cast
                        WHERE castsource = 'text'::regtype AND casttarget = destino) THEN
            EXECUTE format('CREATE CAST (text AS %s) WITH INOUT AS ASSIGNMENT', destino);
        END IF;
    END LOOP;
END
$$;
SQL

# 5. The connection the code uses works.
as_role -d "$DB" -Atc 'SELECT 1' >/dev/null
echo "setup.sh: database $DB ready (Host=localhost;Database=$DB;Username=$ROLE;Password=$PASSWORD)"
