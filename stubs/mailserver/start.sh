#!/bin/bash
# Starts the local mail server (dovecot) on 127.0.0.1: IMAP 143, IMAPS 993, POP3 110, POP3S 995,
# with a self-signed certificate, and loads the seeded mailboxes afresh from seed/<account>/<folder>.
set -e
HERE=$(cd "$(dirname "$0")" && pwd)
RUN=${QUADERIO_MAIL_RUN:-/tmp/quaderio-mail}
if [ -f "$RUN/dovecot.conf" ]; then doveadm -c "$RUN/dovecot.conf" stop 2>/dev/null || true; fi
sleep 1
rm -rf "$RUN/mail" "$RUN/base"
mkdir -p "$RUN/mail" "$RUN/state"
chown mail:mail "$RUN/mail"
[ -f "$RUN/cert.pem" ] || openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj /CN=localhost \
    -keyout "$RUN/key.pem" -out "$RUN/cert.pem" 2>/dev/null
sed -e "s#@RUN@#$RUN#g" -e "s#@HERE@#$HERE#g" "$HERE/dovecot.conf" > "$RUN/dovecot.conf"
# The daemon keeps the descriptors it starts with: give it a file, so that a reader of this script's
# output is not held open.
dovecot -c "$RUN/dovecot.conf" >"$RUN/start.log" 2>&1 </dev/null || { cat "$RUN/start.log"; exit 1; }
for i in 1 2 3 4 5 6 7 8 9 10; do
    (echo > /dev/tcp/127.0.0.1/993) 2>/dev/null && break || sleep 0.5
done
for account in "$HERE"/seed/*/; do
    user=$(basename "$account")
    find "$account" -name '*.eml' | sort | while read -r message; do
        folder=$(dirname "${message#$account}")
        doveadm -c "$RUN/dovecot.conf" mailbox create -u "$user" "$folder" 2>/dev/null || true
        doveadm -c "$RUN/dovecot.conf" save -u "$user" -m "$folder" < "$message"
    done
done
echo "mail server running on 127.0.0.1 (IMAPS 993, IMAP 143, POP3 110)"
