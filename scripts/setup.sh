#!/usr/bin/env bash
# Installs what sytevik needs on Debian and prepares its MariaDB database. Run as root; safe to run again.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)

packages="mono-complete xvfb xauth mariadb-server chromium xdotool imagemagick poppler-utils"
missing=""
for p in $packages; do
    dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"
done
if [ -n "$missing" ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y --no-install-recommends $missing
fi

# The tables name the collation utf8mb4_0900_ai_ci, which MariaDB learns from db/charsets.
cat > /etc/mysql/mariadb.conf.d/60-sytevik.cnf <<CNF
[mysqld]
character-sets-dir = $root/db/charsets
CNF

if mariadb-admin ping >/dev/null 2>&1; then
    service mariadb restart
else
    service mariadb start
fi

mariadb <<'SQL'
CREATE DATABASE IF NOT EXISTS sytevik;
CREATE USER IF NOT EXISTS 'sytevik'@'localhost' IDENTIFIED BY 'sytevik-trial';
CREATE USER IF NOT EXISTS 'sytevik'@'127.0.0.1' IDENTIFIED BY 'sytevik-trial';
GRANT ALL PRIVILEGES ON sytevik.* TO 'sytevik'@'localhost';
GRANT ALL PRIVILEGES ON sytevik.* TO 'sytevik'@'127.0.0.1';
SQL
