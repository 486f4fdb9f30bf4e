#!/usr/bin/env python3
"""Stand-in for the school platform's web server, which the program's upload and update URLs name.

It serves the files in its folder (uploaded ones, test json/xml, images, the setup file) and
answers as the program reads it:
  GET  /update  {"status": "success", "data": {"version": <--version>, "download": <url of --setup>}}
  POST /upload  a multipart upload with the field "token" (else 403). A whole file (SimpleUploader:
                type, token, file) is stored and answered {"status": "success", "data": {"url": ...}};
                a chunk (ChunkedUploader: token, name, chunk, chunks, file) is appended to the file
                being joined, in order, and the last chunk is answered
                {"msg": "success", "data": {"url": ...}}.
Stored files go to <folder>/upload/<random>/<name>. Prints "listening on <port>" once it is up.
"""
import argparse
import json
import os
import re
import secrets
import urllib.parse
from http.server import SimpleHTTPRequestHandler, ThreadingHTTPServer

args = None
joining = {}  # chunked upload name -> (stored path, next chunk)


def parse_multipart(body, content_type):
    boundary = re.search(r'boundary=("?)([^";]+)\1', content_type).group(2).encode()
    fields = {}
    for part in body.split(b"--" + boundary)[1:-1]:
        head, _, value = part[2:].partition(b"\r\n\r\n")
        disposition = re.search(rb'name="([^"]*)"(?:; filename="([^"]*)")?', head)
        name, filename = disposition.group(1).decode(), disposition.group(2)
        if filename is None:
            fields[name] = value[:-2].decode()
        else:
            fields[name], fields[name + ".filename"] = value[:-2], filename.decode()
    return fields


class Handler(SimpleHTTPRequestHandler):
    def answer(self, code, reply):
        data = json.dumps(reply, ensure_ascii=False).encode()
        self.send_response(code)
        self.send_header("Content-Type", "application/json; charset=utf-8")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def url(self, path):
        relative = os.path.relpath(path, args.folder).replace(os.sep, "/")
        return "http://%s/%s" % (self.headers["Host"], urllib.parse.quote(relative))

    def do_GET(self):
        if self.path.split("?")[0] != "/update":
            return super().do_GET()
        self.answer(200, {"status": "success", "data": {
            "version": args.version, "download": self.url(os.path.join(args.folder, args.setup))}})

    def do_POST(self):
        if self.path.split("?")[0] != "/upload":
            return self.answer(404, {"status": "error", "data": {"message": "not found"}})
        body = self.rfile.read(int(self.headers["Content-Length"]))
        fields = parse_multipart(body, self.headers["Content-Type"])
        if fields.get("token") != args.token:
            return self.answer(403, {"status": "error", "data": {"message": "授权令牌无效"}})
        if "chunks" not in fields:
            path = self.store(fields["file.filename"])
            with open(path, "wb") as f:
                f.write(fields["file"])
            return self.answer(200, {"status": "success", "data": {"url": self.url(path)}})
        name, chunk, chunks = fields["name"], int(fields["chunk"]), int(fields["chunks"])
        joined = joining.pop(name, (None, 0))
        path, expected = (self.store(name), 0) if chunk == 0 else joined
        if path is None or chunk != expected:
            return self.answer(400, {"msg": "error", "data": {"message": "分片顺序错误"}})
        with open(path, "ab" if chunk else "wb") as f:
            f.write(fields["file"])
        if chunk + 1 < chunks:
            joining[name] = (path, chunk + 1)
            return self.answer(200, {"msg": "success", "data": {"chunk": chunk}})
        self.answer(200, {"msg": "success", "data": {"url": self.url(path)}})

    def store(self, name):
        folder = os.path.join(args.folder, "upload", secrets.token_hex(4))
        os.makedirs(folder)
        return os.path.join(folder, os.path.basename(name))


if __name__ == "__main__":
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument("--folder", default=os.path.join(os.path.dirname(os.path.abspath(__file__)), "bin", "www"))
    parser.add_argument("--port", type=int, default=8088)
    parser.add_argument("--token", default="demo-token")
    parser.add_argument("--version", default="1.0.1", help="the newest version the update query answers")
    parser.add_argument("--setup", default="setup", help="the setup file in the folder the update downloads")
    args = parser.parse_args()
    args.folder = os.path.abspath(args.folder)
    os.makedirs(args.folder, exist_ok=True)
    server = ThreadingHTTPServer(("localhost", args.port), lambda *a: Handler(*a, directory=args.folder))
    print("listening on %d" % args.port, flush=True)
    server.serve_forever()
