#!/usr/bin/env bash
# PrileVan on this machine, as root: installs what it needs from Debian's packages, starts the servers
# (RabbitMQ, MariaDB, PostgreSQL, exim4 and the OSLC stand-in), loads the EA schema and builds; then
#   bash run.sh test    runs the tests under Mono
#   bash run.sh start   runs the service under mono-service (its log is in src/bin/Debug/net48/logs/)
set -euo pipefail
cd "$(dirname "$0")"
export DEBIAN_FRONTEND=noninteractive
packages="mono-complete rabbitmq-server mariadb-server postgresql exim4-daemon-light"
dpkg -s $packages >/dev/null 2>&1 || { apt-get update -q; apt-get install -y -q $packages; }

# servers
rabbitmqctl -q status >/dev/null 2>&1 || rabbitmq-server -detached
service mariadb start
pg_ctlcluster "$(ls /etc/postgresql | head -1)" main start 2>/dev/null || true
service exim4 start
rabbitmqctl -q await_startup

# the EA repository: database and user ea, schema of db/ (the tests empty the tables they use)
mysql -e "CREATE DATABASE IF NOT EXISTS ea; CREATE USER IF NOT EXISTS 'ea'@'127.0.0.1' IDENTIFIED BY 'ea'; GRANT ALL ON ea.* TO 'ea'@'127.0.0.1'"
mysql ea -e "SELECT 1 FROM t_object LIMIT 1" >/dev/null 2>&1 || mysql ea < db/mysql/schema.sql
su postgres -c "psql -tAc \"SELECT 1 FROM pg_roles WHERE rolname = 'ea'\"" | grep -q 1 || su postgres -c "psql -qc \"CREATE ROLE ea LOGIN PASSWORD 'ea'\" -c \"CREATE DATABASE ea OWNER ea\""
PGPASSWORD=ea psql -q -h 127.0.0.1 -U ea ea -c "SELECT 1 FROM t_object LIMIT 1" >/dev/null 2>&1 || PGPASSWORD=ea psql -q -h 127.0.0.1 -U ea ea -f db/postgresql/schema.sql

# local mailboxes for the email job (exim4 delivers to /var/mail/USER)
for user in to1 to2 cc1 bcc1; do id "$user" >/dev/null 2>&1 || useradd -m -s /usr/sbin/nologin "$user"; done

dotnet build -v q stubs/OslcServer
dotnet build -v q tests/PrileVan.Tests

# the OSLC stand-in on 127.0.0.1:8089, user admin/admin, as EA_API_ENDPOINT in src/arquehub.config says, on the service's repository
setting() { sed -n "s/^$1 = //p" src/arquehub.config; }
pkill -f OslcServer.exe || true
nohup mono stubs/OslcServer/bin/Debug/net48/OslcServer.exe 8089 admin admin "$(setting DB_SQL_ENGINE)" "$(setting DB_CONNECTION_STRING)" > /tmp/oslc-stand-in.log 2>&1 &

case "${1:-test}" in
  test)
    cd tests/PrileVan.Tests/bin/Debug/net48
    set +e
    mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe PrileVan.Tests.dll -noshadow | tee /tmp/xunit.out
    status=${PIPESTATUS[0]}
    awk '/Total:/ { gsub(",", ""); print "tests: " $3 - $5 - $7 - $9 " passed, " $5 + $7 " failed" }' /tmp/xunit.out
    exit "$status" ;;
  start)
    cd src/bin/Debug/net48
    exec mono-service --no-daemon PrileVan.exe ;;
esac
