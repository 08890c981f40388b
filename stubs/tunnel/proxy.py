#!/usr/bin/env python3
# Stand-in: トンネルの先にあるプロバイダーのプロキシ (Constants.RHOST:RPORT = 127.0.0.1:3128)。
# Proxy-Authorization: Basic を account ファイル (1 行目ユーザー名，2 行目パスワード) と比べ，違えば 407。
# http://localhost には自分で 200 OK を返し (CheckPort の確認)，ほかの HTTP は転送し，CONNECT はトンネルする。
# 使い方: python3 proxy.py ACCOUNTFILE
import base64
import socket
import socketserver
import sys
import threading
from urllib.parse import urlsplit

with open(sys.argv[1], encoding="utf-8") as f:
    ACCOUNT = ":".join(f.read().split("\n")[:2])

HOP_HEADERS = ("proxy-authorization", "proxy-connection", "connection", "keep-alive")


def pipe(read, dst):
    """read が空を返すまで dst に送り，送り終わりを相手に伝える"""
    try:
        while True:
            data = read(65536)
            if not data:
                break
            dst.sendall(data)
        dst.shutdown(socket.SHUT_WR)
    except (OSError, ValueError):
        pass


class Handler(socketserver.StreamRequestHandler):
    def reply(self, status, headers=""):
        self.wfile.write(("HTTP/1.1 " + status + "\r\n" + headers
                          + "Content-Length: 0\r\nConnection: close\r\n\r\n").encode("ascii"))

    def authorized(self, headers):
        scheme, _, value = headers.get("proxy-authorization", "").partition(" ")
        try:
            return scheme.lower() == "basic" and base64.b64decode(value).decode("utf-8") == ACCOUNT
        except ValueError:
            return False

    def handle(self):
        request = self.rfile.readline(65536).decode("latin-1").split()
        lines = []
        while True:
            line = self.rfile.readline(65536).decode("latin-1")
            if line in ("\r\n", "\n", ""):
                break
            lines.append(line.rstrip("\r\n"))
        if len(request) != 3:
            return self.reply("400 Bad Request")
        method, target, version = request
        headers = {k.strip().lower(): v.strip() for k, _, v in (l.partition(":") for l in lines)}

        if not self.authorized(headers):
            return self.reply("407 Proxy Authentication Required",
                              'Proxy-Authenticate: Basic realm="sekaibrowser"\r\n')

        if method == "CONNECT":
            host, _, port = target.rpartition(":")
            address = (host.strip("[]"), int(port or 443))
        else:
            url = urlsplit(target)
            if url.hostname == "localhost":
                return self.reply("200 OK")
            address = (url.hostname, url.port or 80)
        try:
            upstream = socket.create_connection(address, timeout=30)
        except (OSError, TypeError):
            return self.reply("502 Bad Gateway")
        upstream.settimeout(None)

        if method == "CONNECT":
            self.wfile.write(b"HTTP/1.1 200 Connection established\r\n\r\n")
        else:
            path = (url.path or "/") + ("?" + url.query if url.query else "")
            head = [method + " " + path + " " + version]
            head += [l for l in lines if l.partition(":")[0].strip().lower() not in HOP_HEADERS]
            upstream.sendall(("\r\n".join(head) + "\r\nConnection: close\r\n\r\n").encode("latin-1"))

        threading.Thread(target=pipe, args=(self.rfile.read1, upstream), daemon=True).start()
        pipe(upstream.recv, self.connection)
        upstream.close()


class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


if __name__ == "__main__":
    Server(("127.0.0.1", 3128), Handler).serve_forever()
