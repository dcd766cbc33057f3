#!/usr/bin/env bash
# Runs the example in a new folder: run.sh (both semesters), run.sh chasi (session numbers), run.sh <ayear> <hakgi> (one semester).
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
schema=$here/../../src/apply_2008/apply_guksun
dir=$(mktemp -d)
cp "$schema/smm.ini" "$dir/"
cat "$schema/year_table.sql" "$here/year_table.sql" | sqlite3 "$dir/year_table.mdb"
for n in 1 2; do cat "$schema/sj.sql" "$here/sj$n.sql" | sqlite3 "$dir/sj$n.mdb"; done
dotnet build "$here" -v q -nologo -o "$dir/bin" > /dev/null
(cd "$dir" && dotnet bin/guksun.dll "$@")
echo "== year_table.mdb: year_table"
sqlite3 -header -column "$dir/year_table.mdb" "SELECT * FROM year_table ORDER BY ano"
for n in 1 2; do
  echo "== sj$n.mdb: 국"
  sqlite3 -header -column "$dir/sj$n.mdb" "SELECT * FROM 국 ORDER BY sno"
done
