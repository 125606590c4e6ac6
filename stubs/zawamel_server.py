#!/usr/bin/env python3
"""Stand-in for the app's web service (ZawamelService.asmx, SOAP 1.1) and its media hosts, answering as the
HTTP proxy that http_proxy points at, by path. Usage: zawamel_server.py PORT DATA.json MEDIA_FOLDER"""
import json, os, sys, time
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit
from xml.sax.saxutils import escape

TEMPURI = "http://tempuri.org/"
port, data_file, media = int(sys.argv[1]), sys.argv[2], sys.argv[3]
with open(data_file, encoding="utf-8") as f:
    data = json.load(f)


def items(tag, rows, fields):
    return "".join("<%s>%s</%s>" % (tag, "".join("<%s>%s</%s>" % (k, escape(str(row[k])), k) for k in fields), tag)
                   for row in rows)


def getallsingerlist(args):
    return items("singer", data["singers"], ["singernum", "singername", "singerimage", "singeremail", "singermobile", "singerorder"])


def getchantforsingerlist(args):
    rows = [c for c in data["chants"] if str(c["singernum"]) == args["singernum"]]
    return items("Chant", rows, ["chantnum", "chantname", "chanturl", "chanttime", "chantorder"])


def getchantfornofictionlist(args):
    rows = []
    for entry in data["notifications"]:
        chant = next(c for c in data["chants"] if c["chantnum"] == entry["chantnum"])
        singer = next(s for s in data["singers"] if s["singernum"] == chant["singernum"])
        rows.append(dict(chant, singernum=int(singer["singernum"]), singername=singer["singername"], singerimage=singer["singerimage"]))
    return items("ChantNofi", rows, ["chantnum", "chantname", "singernum", "singername", "singerimage"])


OPERATIONS = {f.__name__: f for f in (getallsingerlist, getchantforsingerlist, getchantfornofictionlist)}


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def answer(self, status, body, content_type):
        self.send_response(status)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        try:
            # media goes out at about 80 KB/s, as over a phone's network, so a download shows its progress
            for start in range(0, len(body) if self.command != "HEAD" else 0, 4096):
                self.wfile.write(body[start:start + 4096])
                if content_type == "audio/mpeg":
                    time.sleep(0.05)
        except (BrokenPipeError, ConnectionResetError):
            pass  # a player that read only the length

    def do_GET(self):
        path = urlsplit(self.path).path
        if path == "/ZawamelService.asmx":
            return self.answer(200, b"<html><body>ZawamelService</body></html>", "text/html")
        if path == "/json1.php":
            return self.answer(200, json.dumps({"result": data["json1"]}).encode(), "application/json")
        for prefix in ("/chants/", "/uploads/songs/"):
            name = os.path.basename(path[len(prefix):])
            if path.startswith(prefix) and os.path.isfile(os.path.join(media, name)):
                with open(os.path.join(media, name), "rb") as f:
                    return self.answer(200, f.read(), "audio/mpeg")
        self.answer(404, b"not found", "text/plain")

    do_HEAD = do_GET

    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        if urlsplit(self.path).path != "/ZawamelService.asmx":
            return self.answer(404, b"not found", "text/plain")
        call = ET.fromstring(body).find("{http://schemas.xmlsoap.org/soap/envelope/}Body")[0]
        name = call.tag.replace("{%s}" % TEMPURI, "")
        args = {child.tag.replace("{%s}" % TEMPURI, ""): child.text for child in call}
        try:
            result = OPERATIONS[name](args)
        except (KeyError, StopIteration) as error:  # data the operation needs is missing: a SOAP fault, as ASMX answers
            fault = ('<?xml version="1.0" encoding="utf-8"?><soap:Envelope xmlns:soap="http://schemas.xmlsoap.org/soap/envelope/">'
                     '<soap:Body><soap:Fault><faultcode>soap:Server</faultcode><faultstring>%s</faultstring></soap:Fault></soap:Body></soap:Envelope>'
                     % escape(repr(error)))
            return self.answer(500, fault.encode("utf-8"), "text/xml; charset=utf-8")
        self.log_message("%s", name)
        envelope = ('<?xml version="1.0" encoding="utf-8"?><soap:Envelope xmlns:soap="http://schemas.xmlsoap.org/soap/envelope/">'
                    '<soap:Body><%sResponse xmlns="%s"><%sResult>%s</%sResult></%sResponse></soap:Body></soap:Envelope>'
                    % (name, TEMPURI, name, result, name, name))
        self.answer(200, envelope.encode("utf-8"), "text/xml; charset=utf-8")

    def log_message(self, format, *args):
        sys.stderr.write("zawamel_server: %s\n" % (format % args))


ThreadingHTTPServer(("127.0.0.1", port), Handler).serve_forever()
