{"star": {"Content": [
{"Id": "20001", "Info": [{"Level": 1, "Gold": 1000, "RequireMaterials": []}]}
]}}
