#!/usr/bin/env bash
# Builds and runs the tests: loads the database afresh, serves the site on a free port of 127.0.0.1
# (start.sh), runs the xunit tests against it, and stops the site afterwards.
set -euo pipefail
root=$(cd "$(dirname "$0")" && pwd)
dotnet build "$root/Welririx.sln" -nologo -v q
pg_lsclusters -h | grep -q online || pg_ctlcluster 15 main start
busy() { (echo > "/dev/tcp/127.0.0.1/$1") 2>/dev/null; }
port=18080
while busy $port || busy $((port + 1000)); do port=$((port + 1)); done
log=$(mktemp)
PORT=$port "$root/start.sh" > "$log" 2>&1 &
site=$!
trap 'kill $site 2>/dev/null; wait $site 2>/dev/null; rm -f "$log"' EXIT
for i in $(seq 120); do
  curl -sf -o /dev/null "http://127.0.0.1:$port/Welririx.axd" && break
  kill -0 $site 2>/dev/null || { cat "$log"; exit 1; }
  sleep 1
done
WELRIRIX_URL=http://127.0.0.1:$port dotnet test "$root/tests/Welririx.Billing.Tests/Welririx.Billing.Tests.csproj" --no-build -nologo
