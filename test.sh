#!/usr/bin/env bash
# Builds every part and runs every test project under Mono. Usage: ./test.sh
set -uo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
# Tests get a registry store of their own (Mono keeps the registry in files).
export MONO_REGISTRY_PATH="${MONO_REGISTRY_PATH:-$(mktemp -d)}"

dotnet build HelpAndSupport.slnx -nologo -v:q -clp:ErrorsOnly || exit 1

packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
runner="$packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
results=$(mktemp -d)
status=0
for dll in tests/*/bin/Debug/*.Tests.dll; do
    name=$(basename "$dll" .dll)
    timeout 1200 mono "$runner" "$dll" -noshadow -xml "$results/$name.xml" || status=1
done
python3 - "$results" <<'PY' || status=1
import glob, sys, xml.etree.ElementTree as ET
passed = failed = skipped = 0
for f in glob.glob(sys.argv[1] + '/*.xml'):
    for a in ET.parse(f).getroot().iter('assembly'):
        passed += int(a.get('passed', 0)); failed += int(a.get('failed', 0)) + int(a.get('errors', 0)); skipped += int(a.get('skipped', 0))
print(f'{passed} passed, {failed} failed, {skipped} skipped')
sys.exit(1 if failed or not passed else 0)
PY
exit $status
