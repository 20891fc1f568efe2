#!/usr/bin/env bash
# Starts the stand-ins that the API runs on here, installing what is missing:
# MariaDB on 127.0.0.1:3306 as the HIS database (schema stubs/his.sql, account from src/DbConfig.txt).
set -euo pipefail
cd "$(dirname "$0")/.."

answers() { (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null; }

if ! command -v mariadbd >/dev/null; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mariadb-server >/dev/null
fi
if ! answers 3306; then
    service mariadb start >/dev/null
fi

field() { sed -n "s/.*\"$1\": *\"\([^\"]*\)\".*/\1/p" src/DbConfig.txt; }
user=$(field username)
password=$(field password)
mariadb < stubs/his.sql
mariadb -e "CREATE USER IF NOT EXISTS '$user'@'%' IDENTIFIED BY '$password';"
for db in hosdata hos pt pcu opd; do
    mariadb -e "GRANT ALL ON $db.* TO '$user'@'%';"
done
