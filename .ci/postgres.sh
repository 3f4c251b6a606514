# PostgreSQL for the Oracle stand-in tests: install if missing, start a cluster on 127.0.0.1,
# create the test role and database, export the connection string the tests read.
if ! ls /usr/lib/postgresql/*/bin/postgres >/dev/null 2>&1; then
  apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y postgresql
fi
PG_VER=$(ls /usr/lib/postgresql | sort -n | tail -1)
pg_lsclusters -h | grep -q "^$PG_VER main" || pg_createcluster "$PG_VER" main
pg_ctlcluster "$PG_VER" main status >/dev/null 2>&1 || pg_ctlcluster "$PG_VER" main start
PG_PORT=$(pg_lsclusters -h | awk -v v="$PG_VER" '$1==v && $2=="main" {print $3}')
runuser -u postgres -- psql -p "$PG_PORT" -qtc "SELECT 1 FROM pg_roles WHERE rolname='backend'" | grep -q 1 \
  || runuser -u postgres -- psql -p "$PG_PORT" -qc "CREATE ROLE backend LOGIN PASSWORD 'backend'"
runuser -u postgres -- psql -p "$PG_PORT" -qtc "SELECT 1 FROM pg_database WHERE datname='backend_test'" | grep -q 1 \
  || runuser -u postgres -- psql -p "$PG_PORT" -qc "CREATE DATABASE backend_test OWNER backend"
export BACKEND_TEST_PG="Host=127.0.0.1;Port=$PG_PORT;Username=backend;Password=backend;Database=backend_test"
