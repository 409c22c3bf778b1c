#!/usr/bin/env bash
# Stand-in for the mail server (SMTP) that the booking confirmations (SmtpClient) are sent through: Debian's
# python3-aiosmtpd on 127.0.0.1:25, SmtpClient's default port, keeping each message it receives as one file in the
# Maildir MAILDIR (default /var/mail/lordalia; messages land in its new/ folder, with X-MailFrom and X-RcptTo headers).
# The code names the hosts mail.lordalia.example and APIHost: point both at 127.0.0.1 (/etc/hosts and the APIHost setting).
# Restarts a server this script started before; `bash stubs/start-mail.sh stop` stops it. Log: $MAILDIR.log.
set -euo pipefail
MAILDIR="${MAILDIR:-/var/mail/lordalia}"
PID="$MAILDIR.pid"
mkdir -p "$MAILDIR/new" "$MAILDIR/cur" "$MAILDIR/tmp"
if [ -f "$PID" ]; then
	kill "$(cat "$PID")" 2>/dev/null || true
	for _ in $(seq 1 20); do kill -0 "$(cat "$PID")" 2>/dev/null || break; sleep 0.25; done
	rm -f "$PID"
fi
[ "${1:-start}" = stop ] && { echo "mail server stopped"; exit 0; }
nohup /usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:25 -c aiosmtpd.handlers.Mailbox "$MAILDIR" >> "$MAILDIR.log" 2>&1 < /dev/null &
echo $! > "$PID"
for _ in $(seq 1 40); do (exec 3<>/dev/tcp/127.0.0.1/25) 2>/dev/null && break; sleep 0.25; done
(exec 3<>/dev/tcp/127.0.0.1/25) 2>/dev/null || { echo "mail server did not start; see $MAILDIR.log"; tail -20 "$MAILDIR.log"; exit 1; }
echo "mail server on 127.0.0.1:25, messages in $MAILDIR/new (pid $(cat "$PID"))"
