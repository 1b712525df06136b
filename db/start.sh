#!/usr/bin/env bash
# Installs (when missing) and starts MariaDB, creates the database, its user and the test database,
# and applies db/schema.sql to both. Safe to run twice.
set -eu
cd "$(dirname "$0")"
if ! command -v mariadbd >/dev/null 2>&1; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mariadb-server >/dev/null
fi
service mariadb start >/dev/null
for db in hfm hfm_test; do
  mariadb -e "CREATE DATABASE IF NOT EXISTS $db;
    CREATE USER IF NOT EXISTS 'hfm'@'localhost' IDENTIFIED BY 'hfm';
    CREATE USER IF NOT EXISTS 'hfm'@'127.0.0.1' IDENTIFIED BY 'hfm';
    GRANT ALL ON $db.* TO 'hfm'@'localhost';
    GRANT ALL ON $db.* TO 'hfm'@'127.0.0.1';"
  mariadb "$db" < schema.sql
done
