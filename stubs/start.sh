#!/usr/bin/env bash
# Starts the stand-ins that the API runs on here, installing what is missing:
# MariaDB on 127.0.0.1:3306 as the HIS database (schema stubs/his.sql, account from src/DbConfig.txt),
# and the Smart Health stand-in (stubs/SmartHealth) on 127.0.0.1:5100.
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

if ! answers 5100; then
    (cd stubs/SmartHealth && setsid nohup dotnet run --urls http://127.0.0.1:5100 > /tmp/smarthealth.log 2>&1 &)
    for i in $(seq 120); do
        answers 5100 && break
        sleep 1
    done
    answers 5100 || { cat /tmp/smarthealth.log; exit 1; }
fi
