#!/usr/bin/env bash
# Stand-in for the DB2 and Oracle servers: MariaDB on 127.0.0.1:3306, from its own data folder,
# with fresh databases FAVDB2 and FAVORA for settings/DB2.CATSettings and settings/Oracle.CATSettings.
set -e
DATA=${FAVORITES_DATA:-/tmp/favorites-mariadb}
command -v mariadbd >/dev/null || { apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mariadb-server >/dev/null; }
if ! mariadb-admin --no-defaults -h127.0.0.1 -P3306 --connect-timeout=2 ping >/dev/null 2>&1; then
  [ -d "$DATA/mysql" ] || mariadb-install-db --no-defaults --datadir="$DATA" --user=root --skip-test-db >/dev/null
  setsid mariadbd --no-defaults --datadir="$DATA" --socket="$DATA/sock" --pid-file="$DATA/pid" --user=root \
    --bind-address=127.0.0.1 --port=3306 --lower-case-table-names=1 >"$DATA/log" 2>&1 </dev/null &
  for i in $(seq 60); do mariadb-admin --no-defaults --socket="$DATA/sock" ping >/dev/null 2>&1 && break; sleep 1; done
fi
mariadb --no-defaults --socket="$DATA/sock" -uroot <<'SQL'
DROP DATABASE IF EXISTS FAVDB2; CREATE DATABASE FAVDB2;
DROP DATABASE IF EXISTS FAVORA; CREATE DATABASE FAVORA;
CREATE USER IF NOT EXISTS favorites@'%' IDENTIFIED BY 'favorites';
GRANT ALL ON FAVDB2.* TO favorites@'%';
GRANT ALL ON FAVORA.* TO favorites@'%';
CREATE FUNCTION FAVORA.EMPTY_BLOB() RETURNS LONGBLOB DETERMINISTIC RETURN '';
SQL
