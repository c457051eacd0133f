#!/usr/bin/env bash
# Tests both jobs of the page through the site that start.sh serves, over HTTP.
root=$(cd "$(dirname "$0")/.." && pwd)
port=18080
while (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null || (exec 3<>/dev/tcp/127.0.0.1/$((port + 1))) 2>/dev/null; do
	port=$((port + 2))
done
url="http://127.0.0.1:$port/CTNetUpload.aspx"
tmp=$(mktemp -d)
cd "$tmp"
mkdir -p data/CTWebScripts/Scripts
printf '[OTHER]\nDOWNLOAD_SERVICE_NAME=Wrong\n[##FILE_RETRIEVAL##]\nDOWNLOAD_SERVICE_NAME = First Service\n' > data/CTWebScripts/Scripts/alpha.idi
printf '[##file_retrieval##]\ndownload_service_name=Second Service\n' > data/CTWebScripts/Scripts/beta.idi
head -c 40000 /dev/urandom > a.bin
printf 'hello\n' > b.txt
PORT=$port setsid bash "$root/start.sh" > start.log 2>&1 &
spid=$!
trap 'kill -- -$spid 2>/dev/null; sleep 1; rm -rf "$tmp"' EXIT
for i in $(seq 300); do
	curl -sf -o /dev/null "$url" && break
	sleep 1
done

pass=0
fail=0
check() {
	local name=$1
	shift
	if "$@"; then pass=$((pass + 1)); else fail=$((fail + 1)); echo "FAIL: $name"; fi
}
not() { ! "$@"; }
has() { grep -q -- "$1" <<< "$page"; }
field() { grep -o "id=\"$1\" value=\"[^\"]*" <<< "$page" | sed 's/.*value="//'; }
post() {
	local query=$1
	shift
	page=$(curl -s "$url?$query")
	curl -s -o /dev/null -w '%{http_code} %{redirect_url}' -F "__VIEWSTATE=$(field __VIEWSTATE)" \
		-F "__EVENTVALIDATION=$(field __EVENTVALIDATION)" -F cmdSend=Send "$@" "$url?$query"
}
written() { find data -type f ! -path 'data/CTWebScripts/Scripts/*' 2>/dev/null | sort | tr '\n' ' '; }

# 1. the list job and the options from the query string
page=$(curl -s "$url?ShowIntfFilesList=true&CurrImportSvcIndexStr=1")
check "first service named from its section" has '<option value="alpha.idi">First Service -- (alpha.idi)</option>'
check "second service selected" has '<option selected="selected" value="beta.idi">Second Service -- (beta.idi)</option>'
check "private box checked" has 'checked="checked"'
page=$(curl -s "$url?OnlyRepDownLoad=false&DisableRepBox=true")
check "no list without ShowIntfFilesList" not has 'ImportSvcList\|SelIntfLbl'
check "private box unchecked" not has 'checked="checked"'
check "private box disabled" has 'disabled="disabled"'

# 2. the upload job: list shown, private box on
dest=data/CTWebScripts/Upload/beta/alice
answer=$(post "ShowIntfFilesList=true&UID=alice&CurrImportSvcIndexStr=1&BackPageName=Done.aspx&ShowImportedFiles=yes" \
	-F ImportSvcList=beta.idi -F PrivateDownLoad=on -F filMyFile1=@a.bin -F filMyFile2=@b.txt -F 'filMyFile3=;filename=')
check "redirect to the back page" test "$answer" = "302 http://127.0.0.1:$port/Done.aspx?ShowImportedFiles=yes&LastSvcName=beta"
check "only the two files written" test "$(written)" = "$dest/a.bin $dest/b.txt "
check "files stored byte for byte" cmp -s a.bin $dest/a.bin
check "second file stored byte for byte" cmp -s b.txt $dest/b.txt
rm -rf data/CTWebScripts/Upload

# 3. FileDest, private box off, no list, no back page
answer=$(post "FileDest=Import&UID=bob" -F filMyFile1=@b.txt)
check "file stored directly in FileDest" test "$(written)" = "data/CTWebScripts/Import/b.txt "
check "no redirect without a back page" test "$answer" = "200 "
rm -rf data/CTWebScripts/Import

# 4. FileDest climbing out of CTWebScripts
touch mark
answer=$(post 'FileDest=..%5C..%5Coutside&UID=bob&BackPageName=Done.aspx' -F filMyFile1=@b.txt)
check "nothing written outside CTWebScripts" test -z "$(find "$tmp" -newer mark -type f ! -name start.log)"
check "still redirects" test "${answer%% *}" = 302

echo "$pass passed, $fail failed"
[ "$fail" -eq 0 ]
