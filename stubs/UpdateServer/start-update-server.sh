#!/usr/bin/env bash
# Stand-in for the update server that MultiConf's AppUpdater and UpdateConfigurationForm reach:
# serves DIR on 127.0.0.1:PORT with a versions file (multiconf.xml) and a configuration package
# (confMultiConf-CONFVERSION.zip: MultiConf/conf, with PRODUCTS.xml as its products file if
# given, at version CONFVERSION).
# Usage: bash stubs/UpdateServer/start-update-server.sh DIR PORT APPVERSION CONFVERSION [PRODUCTS.xml]
# then point MultiConf at it: UpdateUrl=http://127.0.0.1:PORT/multiconf.xml in [settings] of
# ~/.config/MultiConf/settings.ini. Stop it with: kill $(cat DIR/server.pid)
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
dir="$1"; port="$2"; app="$3"; conf="$4"; products="${5:-}"
mkdir -p "$dir/package"
cat > "$dir/multiconf.xml" <<XML
<?xml version="1.0" encoding="utf-8"?>
<multiconf>
  <versions>
    <appversion version="$app"/>
    <confversion version="$conf"/>
  </versions>
</multiconf>
XML
cp "$here/../../MultiConf/conf/"* "$dir/package/"
if [ -n "$products" ]; then cp "$products" "$dir/package/multiconf-products.xml"; fi
# the package's products file carries the configuration version
sed -i '/<sprincard-multiconf-products/s/ version="[^"]*"/ version="'"$conf"'"/' "$dir/package/multiconf-products.xml"
rm -f "$dir/confMultiConf-$conf.zip"
(cd "$dir/package" && python3 -c "import sys, zipfile, os; z = zipfile.ZipFile(sys.argv[1], 'w'); [z.write(f) for f in sorted(os.listdir('.'))]" "../confMultiConf-$conf.zip")
nohup python3 -m http.server "$port" --bind 127.0.0.1 --directory "$dir" > "$dir/server.log" 2>&1 &
echo $! > "$dir/server.pid"
sleep 1
echo "update server on http://127.0.0.1:$port/multiconf.xml (pid $(cat "$dir/server.pid"))"
