#!/usr/bin/env python3
"""Stand-in for the update server: serves GET /manifest/{organizationKey} from {folder}/{organizationKey}.json
on 127.0.0.1, 404 when that file is absent. Usage: server.py PORT MANIFESTS_FOLDER"""
import os
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer


class ManifestHandler(BaseHTTPRequestHandler):
    def do_GET(self):
        prefix = "/manifest/"
        key = self.path[len(prefix):] if self.path.startswith(prefix) else ""
        path = os.path.join(self.server.folder, key + ".json")
        if not key or "/" in key or not os.path.isfile(path):
            self.send_error(404)
            return
        with open(path, "rb") as manifest:
            body = manifest.read()
        self.send_response(200)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


if __name__ == "__main__":
    server = ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), ManifestHandler)
    server.folder = sys.argv[2]
    print(f"Update server stand-in on http://127.0.0.1:{sys.argv[1]}/ serving {sys.argv[2]}", flush=True)
    server.serve_forever()
