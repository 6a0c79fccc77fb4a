#!/bin/bash
# Installs and starts MariaDB in its Oracle mode, recreates database and user evlevex, loads the schema and the sample's tables. Run as root.
set -e
cd "$(dirname "$0")/.."
if ! command -v mariadbd >/dev/null; then
  apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y mariadb-server
fi
if ! mariadb-admin ping >/dev/null 2>&1; then
  mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
  nohup mariadbd --user=mysql >/tmp/mariadbd.log 2>&1 &
  for i in $(seq 60); do mariadb-admin ping >/dev/null 2>&1 && break; sleep 1; done
fi
mariadb -e "SET GLOBAL sql_mode='ORACLE'; DROP DATABASE IF EXISTS evlevex; CREATE DATABASE evlevex;
  CREATE OR REPLACE USER evlevex@localhost IDENTIFIED BY 'evlevex'; GRANT ALL ON evlevex.* TO evlevex@localhost;"
mariadb evlevex < src/BATCH/EvlevexCSGenParser/evlevex.sql
mariadb evlevex < examples/LoadCS/sample/visa.sql
