#!/usr/bin/env bash
# Builds the tests and runs them under Mono; prints "N passed, N failed" last.
# Extra arguments go to the xunit console runner (e.g. -class Tests.MenuTests).
set -e
cd "$(dirname "$0")"
dotnet build tests/Tests.csproj -nologo -v q
out=tests/bin/Debug
[ -n "${BUILD_SLOT:-}" ] && out=/tmp/slot$BUILD_SLOT/Tests/bin/Debug
runner=$(ls -d ~/.nuget/packages/xunit.runner.console/*/tools/net48*/xunit.console.exe | tail -n 1)
[ -f stubs/devices/env.sh ] && . stubs/devices/env.sh
set +e
MONO_IOMAP=all mono "$runner" "$out/Tests.dll" -noshadow -xml "$out/results.xml" "$@"
code=$?
python3 - "$out/results.xml" <<'PY'
import sys, xml.etree.ElementTree as ET
r = ET.parse(sys.argv[1]).getroot().find("assembly")
print(f"{int(r.get('passed'))} passed, {int(r.get('failed')) + int(r.get('errors', 0))} failed")
PY
exit $code
