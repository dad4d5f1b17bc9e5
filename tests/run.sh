#!/usr/bin/env bash
# Builds the solution and runs the tests under Mono (under Xvfb: the screens need a display).
# Sets MariaDB up first (db/setup.sh). Prints one closing line "N passed, N failed".
set -eo pipefail
cd "$(dirname "$0")/.."
bash db/setup.sh
dotnet build TouchO2O.slnx -nologo -v q
out=tests/bin/Debug/net48
xvfb-run -a mono "$out/xunit.console.exe" "$out/TouchO2O.Tests.dll" -noshadow -parallel none -xml "$out/results.xml" "$@" || true
python3 - "$out/results.xml" <<'PY'
import sys, xml.etree.ElementTree as ET
a = ET.parse(sys.argv[1]).getroot().find("assembly")
passed, failed = int(a.get("passed")), int(a.get("failed")) + int(a.get("errors"))
print(f"{passed} passed, {failed} failed")
sys.exit(1 if failed or passed == 0 else 0)
PY
