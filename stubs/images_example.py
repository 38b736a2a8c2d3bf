#!/usr/bin/env python3
# Stand-in for the images.example server, which can't be reached here: a small HTTP file server
# that serves the files of the folder beside it on 127.0.0.1, by the path of the request. A request
# sent through a proxy carries the whole URL in its request line; only its path is used.
# Usage: python3 stubs/images_example.py PORT
import functools, http.server, os, sys, urllib.parse

class Handler(http.server.SimpleHTTPRequestHandler):
    def translate_path(self, path):
        return super().translate_path(urllib.parse.urlsplit(path).path)

folder = os.path.dirname(os.path.abspath(__file__))
port = int(sys.argv[1]) if len(sys.argv) > 1 else 8089
http.server.ThreadingHTTPServer(("127.0.0.1", port), functools.partial(Handler, directory=folder)).serve_forever()
