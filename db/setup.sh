#!/bin/bash
# Sets up MariaDB for TouchO2O (config, server, database, user) and loads schema.sql, procs.sql, data.sql.
# Usage: db/setup.sh            full set-up (as root); starts the server when it is not running.
#        db/setup.sh --reload   only drops, recreates and reloads the database (server must be running).
set -e
cd "$(dirname "$0")"
load() { mariadb -h127.0.0.1 -uo2o -po2o -e "DROP DATABASE IF EXISTS TouchO2O; CREATE DATABASE TouchO2O"
         cat schema.sql procs.sql data.sql | mariadb -h127.0.0.1 -uo2o -po2o TouchO2O; }
[ "$1" = --reload ] && { load; exit; }

cnf=/etc/mysql/mariadb.conf.d/60-touch-o2o.cnf
printf '[mysqld]\nlower_case_table_names=1\nsql_mode=MSSQL\n' > $cnf
if mariadb-admin ping >/dev/null 2>&1; then
  [ "$(mariadb -NBe "SELECT @@lower_case_table_names = 1 AND FIND_IN_SET('MSSQL', @@sql_mode) > 0")" = 1 ] || {
    mariadb-admin shutdown; while mariadb-admin ping >/dev/null 2>&1; do sleep 1; done; }
fi
if ! mariadb-admin ping >/dev/null 2>&1; then
  mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
  [ -d /var/lib/mysql/mysql ] || mariadb-install-db --user=mysql >/dev/null
  setsid mysqld_safe </dev/null >/dev/null 2>&1 &
  for i in $(seq 60); do mariadb-admin ping >/dev/null 2>&1 && break; sleep 1; done
  mariadb-admin ping >/dev/null
fi
mariadb -e "CREATE USER IF NOT EXISTS 'o2o'@'localhost' IDENTIFIED BY 'o2o';
  CREATE USER IF NOT EXISTS 'o2o'@'127.0.0.1' IDENTIFIED BY 'o2o';
  GRANT ALL ON TouchO2O.* TO 'o2o'@'localhost'; GRANT ALL ON TouchO2O.* TO 'o2o'@'127.0.0.1';"
load
