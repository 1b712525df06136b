#!/usr/bin/env bash
# Stand-in for Nextcloud, the host where import files are dropped: Debian's rclone serves a local
# folder over WebDAV at the NextCloud:Url of src/appsettings.json (http://127.0.0.1:8081/, user
# hfm, password hfm); files put straight into the folder show within a second. Installs rclone
# when missing and starts it in the background unless it runs.
# Usage: stubs/nextcloud.sh [folder]   (default: /tmp/nextcloud)
set -eu
folder=${1:-/tmp/nextcloud}
if ! command -v rclone >/dev/null 2>&1; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq rclone >/dev/null
fi
mkdir -p "$folder"
if ! (exec 3<>/dev/tcp/127.0.0.1/8081) 2>/dev/null; then
  nohup rclone serve webdav "$folder" --addr 127.0.0.1:8081 --user hfm --pass hfm --dir-cache-time 1s >/tmp/nextcloud-stub.log 2>&1 &
  for _ in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/8081) 2>/dev/null && break; sleep 0.2; done
fi
