"""Stand-in for the vendor extranet's update service (the real one can't be had).

POST <Extranet.URL_BASE>update_request with form fields (see WebserviceInterface/ExtranetProxy.cs);
answers the XML that ExtranetProxy reads, from catalogue.json: an image is offered when the version
in the request is below the catalogue's, required when below its 'required_below'.
FTP details in the answer point at the FTP stand-in (same address, account from ../ftp/account).
Usage: extranet.py <ip> <port>
"""
import json, os, sys
from http.server import HTTPServer, BaseHTTPRequestHandler
from urllib.parse import parse_qs
from xml.sax.saxutils import quoteattr

HERE = os.path.dirname(os.path.abspath(__file__))
IP, PORT = sys.argv[1], int(sys.argv[2])
FTP_USER, FTP_PWD = open(os.path.join(HERE, "..", "ftp", "account")).read().split()[:2]
DEVICE_VERSION_FIELD = {"KERNEL": "kernel_version_no", "FPGA": "fpga_version_no",
                        "FIRMWARE": "firmware_version_no", "UBOOT": "uboot_version_no"}


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        form = {k: v[0] for k, v in parse_qs(self.rfile.read(int(self.headers["Content-Length"])).decode()).items()}
        catalogue = json.load(open(os.path.join(HERE, "catalogue.json")))
        images = []
        if form.get("type") == "hardware":
            make = "MK2" if int(form.get("pcb_issue", "0")) >= 9 else "MK1"
            entries = [(e, int(form.get(DEVICE_VERSION_FIELD[e["type"]], "0") or 0)) for e in catalogue["device"][make]]
        else:
            entries = [(e, int(form.get("version_no", "0"))) for e in catalogue["software"].get(form.get("environment"), [])]
        for e, current in entries:
            if current < e["version"]:
                images.append('<update_image type=%s version="%d" file_name=%s file_path=%s update_required="%d" '
                              'ftp_host=%s ftp_user=%s ftp_password=%s/>' % (
                                  quoteattr(e["type"]), e["version"], quoteattr(e["file"]), quoteattr(e["path"]),
                                  current < e["required_below"], quoteattr(IP), quoteattr(FTP_USER), quoteattr(FTP_PWD)))
        friendly = "%d update(s) available." % len(images) if images else "No update needed."
        body = ('<?xml version="1.0"?><response><status>OK</status><message/><output><data>'
                '<update_request id="1" status_code="OK" is_valid="1" status_text="" friendly_message=%s pcb_issue=%s>%s'
                '</update_request></data></output></response>') % (
                    quoteattr(friendly), quoteattr(form.get("pcb_issue", "0")), "".join(images))
        data = body.encode()
        self.send_response(200)
        self.send_header("Content-Type", "text/xml")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)


HTTPServer((IP, PORT), Handler).serve_forever()
