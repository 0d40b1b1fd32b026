#!/usr/bin/env bash
# Builds, starts the site on a new database, runs the tests, stops what it started; exits with the tests' status.
set -u
ROOT=$(cd "$(dirname "$0")" && pwd)
cd "$ROOT"
bash build.sh || exit 1
rm -rf .run/pgdata
mkdir -p .run
bash run.sh > .run/run.log 2>&1 &
site=$!
up=0
for i in $(seq 1 180); do
  if curl -s -o /dev/null -w '%{http_code}' http://127.0.0.1:8080/SignIn.aspx | grep -q 200; then up=1; break; fi
  kill -0 $site 2>/dev/null || break
  sleep 1
done
if [ $up = 1 ]; then
  dotnet test tests -nologo
  status=$?
else
  echo "the site did not start:"; cat .run/run.log .run/mono.log 2>/dev/null | tail -30
  status=1
fi
kill $site 2>/dev/null
wait $site 2>/dev/null
exit $status
