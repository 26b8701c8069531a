#!/usr/bin/env python3
"""Stand-in for the shop platforms' servers (Sellasist, Apilo and Shoper), which cannot be reached
here. Serves, on 127.0.0.1, only the paths and fields that the program calls (src/Functions.cs,
src/MainForm.cs), for receipts loaded from a JSON data file (sample: stubs/shop_data.json). It
refuses a wrong token with 401, lists only receipts not yet printed or suspended, applies what the
program reports and prints each report.

Usage: python3 stubs/shop_server.py PORT [DATA_FILE]
"""
import base64
import datetime
import json
import secrets
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit

DATA = {}


def report(platform, receipt_id, what):
    print(f"{platform} receipt {receipt_id}: {what}", flush=True)


def flag(value):
    return str(value).lower() in ("1", "true")


def expires(days):
    return (datetime.datetime.now() + datetime.timedelta(days=days)).strftime("%Y-%m-%dT%H:%M:%S")


class Handler(BaseHTTPRequestHandler):
    def log_message(self, *args):
        pass

    def reply(self, status, body=None):
        data = json.dumps(body if body is not None else {}).encode()
        self.send_response(status)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def body(self):
        return self.rfile.read(int(self.headers.get("Content-Length") or 0)).decode()

    def do_GET(self):
        self.route("GET")

    def do_PUT(self):
        self.route("PUT")

    def do_POST(self):
        self.route("POST")

    def route(self, method):
        url = urlsplit(self.path)
        query = parse_qs(url.query)
        path = url.path
        for prefix, handler in (("/api/v1/", self.sellasist), ("/rest/auth/token/", self.apilo_token),
                                ("/rest/api/", self.apilo), ("/api/receipts/", self.shoper)):
            if path.startswith(prefix):
                return handler(method, path[len(prefix):].strip("/"), query)
        self.reply(404, {"error": "not found"})

    # Sellasist: header apiKey; replies are bare arrays.
    def sellasist(self, method, path, query):
        shop = DATA["sellasist"]
        if self.headers.get("apiKey") != shop["apiKey"]:
            return self.reply(401, {"error": "unauthorized"})
        parts = path.split("/")
        if path == "statuses":
            return self.reply(200, shop["statuses"])
        if path in ("documents_series", "operationdocuments_series"):
            return self.reply(200, shop[path])
        if parts[0] not in ("operationdocuments", "receipts"):
            return self.reply(404, {"error": "not found"})
        new = parts[0] == "operationdocuments"
        printed = "is_printed" if new else "printed"
        comment = "comments" if new else "add_informations"
        documents = shop[parts[0]]
        if len(parts) == 1:
            series = query.get("series_id", [None])[0]
            listed = [{"id": d["id"]} for d in documents
                      if not flag(d.get(printed)) and not flag(d.get("print_suspended"))
                      and series in (None, str(d.get("series_id")))]
            return self.reply(200, listed)
        document = next((d for d in documents if str(d["id"]) == parts[1]), None)
        if document is None:
            return self.reply(404, {"error": "not found"})
        if method == "GET":
            return self.reply(200, [document])
        change = json.loads(self.body())
        for field in ("number", printed, "print_suspended", comment):
            if field in change:
                document[field] = change[field]
        report("Sellasist", document["id"], json.dumps(change, ensure_ascii=False))
        return self.reply(200, [document])

    # Apilo: OAuth tokens from /rest/auth/token/, then Authorization: Bearer.
    def apilo_token(self, method, path, query):
        shop = DATA["apilo"]
        basic = base64.b64encode(f"{shop['clientId']}:{shop['clientSecret']}".encode()).decode()
        request = json.loads(self.body() or "{}")
        grant, token = request.get("grantType"), request.get("token")
        if self.headers.get("Authorization") != "Basic " + basic or not (
                (grant == "authorization_code" and token == shop["authCode"])
                or (grant == "refresh_token" and token in shop["refreshTokens"])):
            return self.reply(401, {"error": "invalid_grant"})
        access, refresh = secrets.token_hex(16), secrets.token_hex(16)
        shop["accessTokens"].append(access)
        shop["refreshTokens"].append(refresh)
        print(f"Apilo: {grant} exchanged for new tokens", flush=True)
        self.reply(201, {"accessToken": access, "accessTokenExpireAt": expires(21),
                         "refreshToken": refresh, "refreshTokenExpireAt": expires(60)})

    def apilo(self, method, path, query):
        shop = DATA["apilo"]
        if self.headers.get("Authorization", "")[7:] not in shop["accessTokens"]:
            return self.reply(401, {"error": "unauthorized"})
        if path == "":
            return self.reply(200, {"name": "Apilo stand-in"})
        if path == "finance/document-configs":
            configs = [c for c in shop["documentConfigs"] if str(c["type"]) in query.get("type", [str(c["type"])])]
            return self.reply(200, {"documentConfigs": configs, "totalCount": len(configs)})
        if path == "orders/payment/map":
            return self.reply(200, shop["paymentMap"])
        if path == "finance/documents":
            configs = query.get("documentConfig[]", [])
            documents = [d for d in shop["documents"]
                         if str(d["documentConfig"]) in configs and "fiscalDocument" not in d]
            return self.reply(200, {"documents": documents, "totalCount": len(documents)})
        parts = path.split("/")
        if method == "POST" and len(parts) == 4 and parts[3] == "documents":
            document = next((d for d in shop["documents"] if str(d["id"]) == parts[2]), None)
            if document is None:
                return self.reply(404, {"error": "not found"})
            document["fiscalDocument"] = json.loads(self.body())
            report("Apilo", document["id"], json.dumps(document["fiscalDocument"], ensure_ascii=False))
            return self.reply(201, {"id": document["id"]})
        self.reply(404, {"error": "not found"})

    # Shoper: header X-API-Token.
    def shoper(self, method, path, query):
        shop = DATA["shoper"]
        if self.headers.get("X-API-Token") != shop["token"]:
            return self.reply(401, {"error": "unauthorized"})
        if path == "getNewReceipts":
            return self.reply(200, {"receipts": [r for r in shop["receipts"] if "receipt_nr" not in r]})
        if path == "setOrderReceipt" and method == "POST":
            form = {k: v[0] for k, v in parse_qs(self.body(), keep_blank_values=True).items()}
            receipt = next((r for r in shop["receipts"] if r["receipt_id"] == form.get("receipt_id")), None)
            if receipt is None:
                return self.reply(404, {"error": "not found"})
            receipt["receipt_nr"] = form.get("receipt_nr", "")
            receipt["printer_error"] = flag(form.get("printer_error"))
            report("Shoper", receipt["receipt_id"], json.dumps(form, ensure_ascii=False))
            return self.reply(200, {"success": True})
        self.reply(404, {"error": "not found"})


def main():
    port = int(sys.argv[1])
    data_file = sys.argv[2] if len(sys.argv) > 2 else __file__.rsplit("/", 1)[0] + "/shop_data.json"
    with open(data_file, encoding="utf-8") as f:
        DATA.update(json.load(f))
    apilo = DATA["apilo"]
    apilo["accessTokens"] = [apilo["accessToken"]]
    apilo["refreshTokens"] = [apilo["refreshToken"]]
    server = ThreadingHTTPServer(("127.0.0.1", port), Handler)
    print(f"Shop stand-in on http://127.0.0.1:{port}", flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
