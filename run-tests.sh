#!/usr/bin/env bash
# Builds the tests and runs them under Mono; prints "N passed, N failed" last.
set -e
cd "$(dirname "$0")"
dotnet build tests/Tests.csproj -nologo -v q
runner=$(ls -d ~/.nuget/packages/xunit.runner.console/*/tools/net48*/xunit.console.exe | tail -n 1)
set +e
MONO_IOMAP=all mono "$runner" tests/bin/Debug/Tests.dll -noshadow -xml tests/bin/results.xml "$@"
code=$?
python3 - <<'PY'
import xml.etree.ElementTree as ET
r = ET.parse("tests/bin/results.xml").getroot().find("assembly")
print(f"{int(r.get('passed'))} passed, {int(r.get('failed')) + int(r.get('errors', 0))} failed")
PY
exit $code
