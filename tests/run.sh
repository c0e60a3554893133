#!/usr/bin/env bash
# Builds the program and the tests, then runs the tests on Mono under Xvfb.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build -c Debug -nologo -v q ObtaFen.Net.Tests.csproj
runner="$(ls -d "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net48)/xunit.console.exe"
cd bin/Debug/net48
set +e
LANG=ja_JP.UTF-8 MONO_IOMAP=all timeout 1800 xvfb-run -a -s "-screen 0 1920x1080x24" \
  mono "$runner" ObtaFen.Net.Tests.dll -noshadow -parallel none -xml results.xml "$@"
rc=$?
set -e
if [ -f results.xml ]; then
  python3 - <<'PY'
import xml.etree.ElementTree as ET
a = ET.parse('results.xml').getroot().find('assembly')
print(f"{a.get('passed')} passed, {int(a.get('failed')) + int(a.get('errors', 0))} failed, {a.get('skipped')} skipped")
PY
fi
exit $rc
