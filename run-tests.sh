#!/usr/bin/env bash
# Builds the tests and runs them under Mono; prints "N passed, N failed" last.
# Extra arguments go to the xunit console runner (e.g. -class Tests.MenuTests).
set -e
cd "$(dirname "$0")"
dotnet build tests/Tests.csproj -nologo -v q
out=tests/bin/Debug
[ -n "${BUILD_SLOT:-}" ] && out=/tmp/slot$BUILD_SLOT/Tests/bin/Debug
# As in Unity's player, an exception on a worker thread is logged and the program goes on: the
# runner is copied with Mono's legacy unhandled-exception policy in its config.
runner=$(ls -d ~/.nuget/packages/xunit.runner.console/*/tools/net48*/xunit.console.exe | tail -n 1)
mkdir -p "$out/runner" && cp "$(dirname "$runner")"/* "$out/runner/" && runner="$out/runner/xunit.console.exe"
sed -i 's#<runtime>#<runtime><legacyUnhandledExceptionPolicy enabled="true" />#' "$runner.config"
[ -f stubs/devices/env.sh ] && . stubs/devices/env.sh
rm -f "$out/results.xml"
set +e
MONO_IOMAP=all mono "$runner" "$out/Tests.dll" -noshadow -xml "$out/results.xml" "$@"
code=$?
python3 - "$out/results.xml" <<'PY'
import os, sys, xml.etree.ElementTree as ET
if not os.path.exists(sys.argv[1]):
    sys.exit(print("0 passed, 1 failed"))
r = ET.parse(sys.argv[1]).getroot().find("assembly")
print(f"{int(r.get('passed'))} passed, {int(r.get('failed')) + int(r.get('errors', 0))} failed")
PY
exit $code
