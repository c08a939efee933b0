"""Stand-in for smtp.gmail.com, the SMTP submission server that GarroDor sends through.

Not the real service: a small server on aiosmtpd (Debian's python3-aiosmtpd) that listens on
127.0.0.1, offers and requires STARTTLS, requires AUTH (LOGIN or PLAIN) with the one login and
password it was started with (any other gets 535), and writes each accepted message as one .eml
file into the spool folder, after X-Envelope-From and X-Envelope-To lines, so BCC can be seen.

    /usr/bin/python3 stubs/smtp/server.py SPOOL LOGIN PASSWORD [PORT]   (port 587 by default)

At first start it makes a self-signed certificate for localhost with openssl beside this file
(not committed); at each start it trusts it for Mono with cert-sync --user.
"""
import os
import signal
import ssl
import subprocess
import sys
import threading

from aiosmtpd.controller import Controller
from aiosmtpd.smtp import AuthResult

HERE = os.path.dirname(os.path.abspath(__file__))
CERT = os.path.join(HERE, "localhost.crt")
KEY = os.path.join(HERE, "localhost.key")


def make_certificate():
    if not (os.path.exists(CERT) and os.path.exists(KEY)):
        # Mono's store files certificates by subject hash, so each one gets a subject of its own.
        subject = "/CN=localhost/OU=SMTP stand-in " + os.urandom(4).hex()
        subprocess.run(["openssl", "req", "-x509", "-newkey", "rsa:2048", "-nodes", "-days", "3650",
                        "-subj", subject, "-addext", "subjectAltName=DNS:localhost",
                        "-keyout", KEY, "-out", CERT], check=True, capture_output=True)
    # Trusted at each start, so Mono trusts the certificate that this run serves.
    subprocess.run(["cert-sync", "--user", CERT], check=True, capture_output=True)


class Spool:
    def __init__(self, folder):
        self.folder = folder
        self.count = 0

    async def handle_DATA(self, server, session, envelope):
        self.count += 1
        name = os.path.join(self.folder, "%d-%d.eml" % (os.getpid(), self.count))
        with open(name + ".part", "wb") as f:
            f.write(b"X-Envelope-From: " + envelope.mail_from.encode() + b"\r\n")
            f.write(b"X-Envelope-To: " + ", ".join(envelope.rcpt_tos).encode() + b"\r\n")
            f.write(envelope.original_content)
        os.rename(name + ".part", name)
        return "250 Message accepted"


def main():
    spool, login, password = sys.argv[1:4]
    port = int(sys.argv[4]) if len(sys.argv) > 4 else 587
    os.makedirs(spool, exist_ok=True)
    make_certificate()

    context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    # Mono's SmtpClient offers only SSL 3 and TLS 1.0.
    context.minimum_version = ssl.TLSVersion.TLSv1
    context.set_ciphers("DEFAULT:@SECLEVEL=0")
    context.load_cert_chain(CERT, KEY)

    def authenticator(server, session, envelope, mechanism, auth_data):
        if auth_data.login == login.encode() and auth_data.password == password.encode():
            return AuthResult(success=True)
        return AuthResult(success=False, handled=False)

    controller = Controller(Spool(spool), hostname="127.0.0.1", port=port,
                            server_hostname="localhost", tls_context=context,
                            require_starttls=True, auth_required=True,
                            authenticator=authenticator)
    controller.start()
    print("listening on 127.0.0.1:%d, spool %s" % (port, spool), flush=True)
    stop = threading.Event()
    signal.signal(signal.SIGTERM, lambda *_: stop.set())
    signal.signal(signal.SIGINT, lambda *_: stop.set())
    stop.wait()
    controller.stop()


if __name__ == "__main__":
    main()
