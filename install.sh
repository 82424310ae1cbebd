#!/usr/bin/env bash
# Installs what building, running and testing need on a fresh Debian machine (as root).
set -euo pipefail
export DEBIAN_FRONTEND=noninteractive
apt-get update
# Mono's ASP.NET behind nginx, SQLite through Mono.Data.Sqlite, gb2312 for the pages, mcs for the .aspx pages.
apt-get install -y mono-fastcgi-server4 mono-mcs libmono-sqlite4.0-cil libmono-i18n-cjk4.0-cil nginx-light sqlite3
