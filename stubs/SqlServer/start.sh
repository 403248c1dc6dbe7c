#!/bin/bash
# Starts the stand-in for SQL Server (a TDS server handing on to PostgreSQL) in the background:
# starts PostgreSQL if needed, makes the login `sa` (superuser) with the given password, builds the
# stand-in if needed, and waits until its port answers.
# Usage: start.sh [password]   (or SA_PASSWORD; default Transact_1). Listen address: SQLSERVER_LISTEN
# (default 127.0.0.1:14330); PostgreSQL: SQLSERVER_POSTGRES (default 127.0.0.1:5432, the local cluster).
set -e
here=$(cd "$(dirname "$0")" && pwd)
password=${1:-${SA_PASSWORD:-Transact_1}}
listen=${SQLSERVER_LISTEN:-127.0.0.1:14330}
host=${listen%:*}; port=${listen##*:}
exe="$here/../../out/SqlServer/SqlServer.exe"
log="${TMPDIR:-/tmp}/sqlserver-standin.log"
up() { (exec 3<>"/dev/tcp/$host/$port") 2>/dev/null; }

if ! pg_lsclusters -h | grep -q online; then
    pg_ctlcluster $(pg_lsclusters -h | head -n 1 | awk '{print $1, $2}') start
fi
SA_PW="$password" su postgres -c 'psql -q -v ON_ERROR_STOP=1 -v pw="$SA_PW"' <<'SQL'
SELECT 'CREATE ROLE sa' WHERE NOT EXISTS (SELECT 1 FROM pg_roles WHERE rolname = 'sa') \gexec
SELECT format('ALTER ROLE sa LOGIN SUPERUSER PASSWORD %L', :'pw') \gexec
SQL

if up; then echo "SQL Server stand-in already on $listen"; exit 0; fi
if [ ! -f "$exe" ] || [ -n "$(find "$here" -name '*.cs' -newer "$exe")" ]; then
    dotnet build "$here/SqlServer.csproj" -nologo -v q
fi
nohup mono "$exe" --listen "$listen" >"$log" 2>&1 &
for i in $(seq 1 50); do
    up && { echo "SQL Server stand-in on $listen"; exit 0; }
    sleep 0.2
done
echo "SQL Server stand-in did not start; see $log" >&2
exit 1
