#!/usr/bin/env bash
# Builds the service, starts what its tests need (MariaDB with db/schema.sql, the insurer stand-in
# in stubs/, a throwaway key pair) and runs the tests under Mono. The stand-in's port is the one in
# tests/JALVOTOR.Tests/App.config.
set -euo pipefail
cd "$(dirname "$0")"
PORT=5099

if ! mariadb -e 'select 1' >/dev/null 2>&1; then
  mkdir -p /run/mysqld
  chown mysql:mysql /run/mysqld
  (mysqld_safe >/dev/null 2>&1 &)
  for _ in $(seq 60); do mariadb -e 'select 1' >/dev/null 2>&1 && break; sleep 1; done
fi
mariadb -e "CREATE DATABASE IF NOT EXISTS jalvotor;
  CREATE USER IF NOT EXISTS 'jalvotor'@'localhost' IDENTIFIED BY 'jalvotor';
  GRANT ALL ON jalvotor.* TO 'jalvotor'@'localhost';"
mariadb jalvotor < db/schema.sql

# The partner's key pair for the envelope test; Mono reads the pfx only with these 3DES options.
keys=tests/keys
mkdir -p $keys
openssl req -x509 -newkey rsa:2048 -nodes -days 2 -subj /CN=partner -keyout $keys/key.pem -out $keys/cert.pem 2>/dev/null
openssl x509 -in $keys/cert.pem -outform der -out $keys/certificateSYNORO.cer
openssl pkcs12 -export -in $keys/cert.pem -inkey $keys/key.pem -out $keys/synoro.pfx -passout 'pass:<pfx-password>' \
  -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1

dotnet build src

mkdir -p stubs/bin
mcs -out:stubs/bin/InsurerApi.exe -r:System.Web.Extensions stubs/InsurerApi.cs
mono stubs/bin/InsurerApi.exe $PORT stubs/insurer.json &
stub=$!
trap 'kill $stub' EXIT
for _ in $(seq 30); do (echo >/dev/tcp/127.0.0.1/$PORT) 2>/dev/null && break; sleep 0.5; done

JALVOTOR_KEYS="$PWD/$keys" dotnet test tests/JALVOTOR.Tests
